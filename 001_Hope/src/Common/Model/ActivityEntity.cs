/*
 * Declares plain data classes for activity records, task bar entries, activity rewards and
 * activity panel items, with no behavior beyond default initial values. Most properties carry a
 * NetworkDataMember code. ActivityEntity also inherits EntityBase, and ActivityReward has a
 * MongoDB date option on its refresh time.
 */
using Hope.Common.Header;
using Hope.Common.Protocol;
using MongoDB.Bson;
using System;
using System.Collections.Generic;

namespace Hope.Common.Model
{
    public class ActivityEntity : EntityBase
    {
        [NetworkDataMember(Code = 1)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = 2)]
        public byte ActivityType { get; set; }

        [NetworkDataMember(Code = 3)]
        public byte Score { get; set; }

        [NetworkDataMember(Code = 4)]
        public string Tag1 { get; set; }

        [NetworkDataMember(Code = 5)]
        public string Tag2 { get; set; }

        /// <summary>
        /// Data has no NetworkDataMember code, unlike the other ActivityEntity properties. It has
        /// no initializer, so it starts null.
        /// </summary>
        public Dictionary<byte, object> Data { get; set; }
    }

    public class TaskBarEntity
    {
        [NetworkDataMember(Code = 1)]
        public byte Id { get; set; }

        [NetworkDataMember(Code = 2)]
        public byte Code { get; set; }

        [NetworkDataMember(Code = 3)]
        public string Title { get; set; }

        [NetworkDataMember(Code = 4)]
        public string Content { get; set; }
    }

    public class ActivityReward
    {
        [NetworkDataMember(Code = 1)]
        public ObjectId Id { get; set; }

        [NetworkDataMember(Code = 2)]
        public byte TotalScore { get; set; }

        /// <summary>
        /// BsonDateTimeOptions with Local kind makes the MongoDB driver return RefreshAt as local
        /// time. The initializer stamps the construction moment, so a new reward starts at that
        /// time rather than DateTime.MinValue.
        /// </summary>
        [MongoDB.Bson.Serialization.Attributes.BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = 100)]
        public DateTime RefreshAt { get; set; } = DateTime.Now;

        /// <summary>
        /// Codes here are not sequential (1, 2, 100, then 81–86). Reward1 to Reward5 are five
        /// independent flags coded 81 to 85.
        /// </summary>
        [NetworkDataMember(Code = 81)]
        public bool Reward1 { get; set; }

        [NetworkDataMember(Code = 82)]
        public bool Reward2 { get; set; }

        [NetworkDataMember(Code = 83)]
        public bool Reward3 { get; set; }

        [NetworkDataMember(Code = 84)]
        public bool Reward4 { get; set; }

        [NetworkDataMember(Code = 85)]
        public bool Reward5 { get; set; }

        [NetworkDataMember(Code = 86)]
        public short ActiveDayAmount { get; set; }
    }

    /// <summary>
    /// Unlike the other classes here, ActivityPanelItem carries no NetworkDataMember codes.
    /// </summary>
    public class ActivityPanelItem
    {
        public byte ActivityId { get; set; }

        public string Tag1 { get; set; }

        public string Tag2 { get; set; }

        public bool Available { get; set; }

        public string UnAvailableAlert { get; set; }

        public byte Order { get; set; }
    }
}
