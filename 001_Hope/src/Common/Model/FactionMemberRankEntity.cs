/*
 * Persisted per-member score for one faction battle, holding the member's owner id and faction
 * member id alongside faction and player names, role, attack count and score. Every property takes
 * its code from FactionBattleCode, the same enum used by FactionBattleEntity and
 * FactionBattleRankEntity.
 */
using MongoDB.Bson;
using Hope.Common.Protocol;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    public class FactionMemberRankEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FactionBattleCode.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleCode.FactionMemberId)]
        public ObjectId FactionMemberId { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleCode.BattleId)]
        public int BattleId { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleCode.FactionId)]
        public ObjectId FactionId { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleCode.FactionName)]
        public string FactionName { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleCode.PlayerName)]
        public string PlayerName { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleCode.Role)]
        public FactionRoleType Role { get; set; }

        /// <summary>
        /// AttackAmount is a byte, so counts above 255 wrap around under an unchecked cast, for
        /// example 256 becomes 0.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionBattleCode.AttackAmount)]
        public byte AttackAmount { get; set; }

        [NetworkDataMember(Code = (byte)FactionBattleCode.TotalScore)]
        public long TotalScore { get; set; }

        /// <summary>
        /// With no initializer, CreatedAt stays DateTime.MinValue until set.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FactionBattleCode.CreatedAt)]
        public DateTime CreatedAt { get; set; }
    }
}
