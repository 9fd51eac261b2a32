/*
 * Entity describing one faction battle's state, with every property tagged by a FactionBattleCode
 * code; FactionBattleRankEntity and FactionMemberRankEntity draw on the same enum.
 */
using MongoDB.Bson;
using Hope.Common.Protocol;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    public class FactionBattleEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FactionBattleCode.BattleId)]
        public int BattleId { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleCode.BattleStatus)]
        public FactionBattleStatus BattleStatus { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleCode.TotalScore)]
        public long TotalScore { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleCode.RewardPaid)]
        public bool RewardPaid { get; set; }

        /// <summary>
        /// Neither timestamp has an initializer, so both stay DateTime.MinValue until set, and the
        /// driver returns them as local time.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FactionBattleCode.CreatedAt)]
        public DateTime CreatedAt { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FactionBattleCode.UpdatedAt)]
        public DateTime UpdatedAt { get; set; }
    }
}
