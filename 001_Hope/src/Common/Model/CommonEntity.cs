/*
 * Two player records share this file: an official-position entity that derives from EntityBase,
 * and a lighter base-info class that does not. Both tag most properties with byte codes from their
 * own segment enums. The entity also has a faction id and a creation time that carry no code, and
 * the MongoDB driver stores that creation time with a Local kind.
 */
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    public class PlayerOfficialPositionItemEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)PlayerOfficialPositionItemEntitySegment.KingOrder)]
        public int KingOrder { get; set; }

        [NetworkDataMember(Code = (byte)PlayerOfficialPositionItemEntitySegment.PlayerId)]
        public ObjectId PlayerId { get; set; }

        [NetworkDataMember(Code = (byte)PlayerOfficialPositionItemEntitySegment.PlayerName)]
        public string PlayerName { get; set; }

        [NetworkDataMember(Code = (byte)PlayerOfficialPositionItemEntitySegment.FactionName)]
        public string FactionName { get; set; }

        [NetworkDataMember(Code = (byte)PlayerOfficialPositionItemEntitySegment.Level)]
        public int Level { get; set; }

        [NetworkDataMember(Code = (byte)PlayerOfficialPositionItemEntitySegment.Power)]
        public long Power { get; set; }

        [NetworkDataMember(Code = (byte)PlayerOfficialPositionItemEntitySegment.PositionId)]
        public byte PositionId { get; set; }

        /// <summary>
        /// Unlike its neighbours, FactionId has no NetworkDataMember code.
        /// </summary>
        public ObjectId FactionId { get; set; }

        [NetworkDataMember(Code = (byte)PlayerOfficialPositionItemEntitySegment.ModelId)]
        public short ModelId { get; set; }

        [NetworkDataMember(Code = (byte)PlayerOfficialPositionItemEntitySegment.BattleId)]
        public int BattleId { get; set; }

        /// <summary>
        /// DateTime.Now runs each time an instance is built, so a new record is stamped with its
        /// construction time; the driver stores it as UTC and converts it back to local time on
        /// read.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt { get; set; } = DateTime.Now;
    }

    public class PlayerBaseInfo
    {
        [NetworkDataMember(Code = (byte)PlayerBaseInfoSegment.PlayerId)]
        public ObjectId PlayerId { get; set; }

        [NetworkDataMember(Code = (byte)PlayerBaseInfoSegment.PlayerName)]
        public string PlayerName { get; set; }

        [NetworkDataMember(Code = (byte)PlayerBaseInfoSegment.FactionName)]
        public string FactionName { get; set; }

        [NetworkDataMember(Code = (byte)PlayerBaseInfoSegment.Level)]
        public int Level { get; set; }

        [NetworkDataMember(Code = (byte)PlayerBaseInfoSegment.ModelId)]
        public short ModelId { get; set; }
    }
}
