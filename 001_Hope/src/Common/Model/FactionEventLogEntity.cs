/*
 * Log entry tying a piece of text content to a faction id, with creation and update times, each
 * property carrying a FactionEventLogEntitySegment code.
 */
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;


namespace Hope.Common.Model
{
    public class FactionEventLogEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FactionEventLogEntitySegment.FactionId)]
        public ObjectId FactionId { get; set; }

        [NetworkDataMember(Code = (byte)FactionEventLogEntitySegment.Content)]
        public string Content { get; set; }

        /// <summary>
        /// Neither timestamp has an initializer, so both stay DateTime.MinValue until set.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FactionEventLogEntitySegment.CreatedAt)]
        public DateTime CreatedAt { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FactionEventLogEntitySegment.UpdatedAt)]
        public DateTime UpdatedAt { get; set; }
    }
}
