using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    /// <summary>
    /// A player's membership in one faction, holding role, contribution and battle statistics.
    /// </summary>
    public class FactionMemberEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FactionMemberSegment.FactionId)]
        public ObjectId FactionId { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberSegment.Level)]
        public byte Level { get; set; }
        [NetworkDataMember(Code = (byte)FactionMemberSegment.Stage)]
        public byte Stage { get; set; }
        [NetworkDataMember(Code = (byte)FactionMemberSegment.Race)]
        public byte Race { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberSegment.Role)]
        public FactionRoleType Role { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberSegment.Contribution)]
        public int Contribution { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberSegment.KingBattleScore)]
        public int KingBattleScore { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberSegment.ParticipationTimes)]
        public int ParticipationTimes { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberSegment.TotalScore)]
        public int TotalScore { get; set; }

        /// <summary>
        /// SingleMaxScore is the best single result, whereas TotalScore adds up every result.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionMemberSegment.SingleMaxScore)]
        public int SingleMaxScore { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberSegment.BattleWinAmount)]
        public int BattleWinAmount { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberSegment.BattleFailAmount)]
        public int BattleFailAmount { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FactionMemberSegment.CreatedAt)]
        public DateTime CreatedAt { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FactionMemberSegment.UpdatedAt)]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Unlike the other dates here it has no local-kind option, so it reads back in the store's
        /// default kind.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionMemberSegment.LastLoginAt)]
        public DateTime LastLoginAt { get; set; }
    }
}
