/*
 * One faction's record: leader, name, level, membership counts, funds, battle score and settings,
 * mostly tagged with FactionEntityCode codes. CreatedAt and UpdatedAt carry no code, but they are
 * stored with a Local kind, so they round-trip through the MongoDB driver as local time.
 */
using MongoDB.Bson;
using Hope.Common.Protocol;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    public class FactionEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FactionEntityCode.Number)]
        public int Number { get; set; }

        [NetworkDataMember(Code = (byte)FactionEntityCode.LeaderId)]
        public ObjectId LeaderId { get; set; }

        [NetworkDataMember(Code = (byte)FactionEntityCode.LeaderName)]
        public string LeaderName { get; set; }

        [NetworkDataMember(Code = (byte)FactionEntityCode.Name)]
        public string Name { get; set; }

        [NetworkDataMember(Code = (byte)FactionEntityCode.Level)]
        public byte Level { get; set; }


        [NetworkDataMember(Code = (byte)FactionEntityCode.Announcement)]
        public string Announcement { get; set; }

        /// <summary>
        /// JoinedAmount and MaxAmount are bytes, so both counts range from 0 to 255, and nothing in
        /// this class keeps JoinedAmount at or below MaxAmount.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionEntityCode.JoinedAmount)]
        public byte JoinedAmount { get; set; }

        [NetworkDataMember(Code = (byte)FactionEntityCode.MaxAmount)]
        public byte MaxAmount { get; set; }

        [NetworkDataMember(Code = (byte)FactionEntityCode.Contribution)]
        public int Contribution { get; set; }
        /// <summary>
        /// Contribution, Cost and Money are plain ints with no bounds enforced in this class, so
        /// negative values are representable.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionEntityCode.Cost)]
        public int Cost { get; set; }

        [NetworkDataMember(Code = (byte)FactionEntityCode.Money)]
        public int Money { get; set; }
        [NetworkDataMember(Code = (byte)FactionEntityCode.FactionBattleScore)]
        public int FactionBattleScore { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime UpdatedAt { get; set; }
        [NetworkDataMember(Code = (byte)FactionEntityCode.ShortName)]
        public string ShortName { get; set; }
        /// <summary>
        /// AutoReceive is false on a new instance.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionEntityCode.AutoReceive)]
        public bool AutoReceive { get; set; }   
    }
}
