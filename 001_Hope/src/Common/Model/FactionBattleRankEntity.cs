/*
 * Persisted per-faction score for one battle, identified by BattleId and FactionId and tagged with
 * FactionBattleCode codes that it shares with the battle and member rank entities.
 */
using MongoDB.Bson;
using Hope.Common.Protocol;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    public class FactionBattleRankEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FactionBattleCode.BattleId)]
        public int BattleId { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleCode.FactionId)]
        public ObjectId FactionId { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleCode.FactionName)]
        public string FactionName { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleCode.MemberAmount)]
        public int MemberAmount { get; set; }

        /// <summary>
        /// TotalScore is int here but long in FactionBattleEntity and FactionBattleRankContract;
        /// int widens to long implicitly, while long to int needs an explicit cast.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionBattleCode.TotalScore)]
        public int TotalScore { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FactionBattleCode.CreatedAt)]
        public DateTime CreatedAt { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FactionBattleCode.UpdatedAt)]
        public DateTime UpdatedAt { get; set; }
    }
}
