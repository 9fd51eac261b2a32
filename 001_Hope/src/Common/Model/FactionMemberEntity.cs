/*
 * One member's standing in a faction, covering level, stage, race, role, contribution and battle
 * tallies, plus three timestamps, each tagged with a FactionMemberCode code. The counters are ints
 * that start at 0, and nothing in this class ties them together, so TotalScore, SingleMaxScore and
 * the win and fail counts are each set on their own.
 */
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    public class FactionMemberEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FactionMemberCode.FactionId)]
        public ObjectId FactionId { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberCode.Level)]
        public byte Level { get; set; }
        [NetworkDataMember(Code = (byte)FactionMemberCode.Stage)]
        public byte Stage { get; set; }
        /// <summary>
        /// Race is a raw byte, not the RaceTypeCode enum that FactionCandidate.PlayerRace uses.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionMemberCode.Race)]
        public byte Race { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberCode.Role)]
        public FactionRoleType Role { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberCode.Contribution)]
        public int Contribution { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberCode.KingBattleScore)]
        public int KingBattleScore { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberCode.ParticipationTimes)]
        public int ParticipationTimes { get; set; }

        /// <summary>
        /// TotalScore is int here but long in FactionMemberRankEntity and
        /// FactionMemberRankContract.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionMemberCode.TotalScore)]
        public int TotalScore { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberCode.SingleMaxScore)]
        public int SingleMaxScore { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberCode.BattleWinAmount)]
        public int BattleWinAmount { get; set; }

        [NetworkDataMember(Code = (byte)FactionMemberCode.BattleFailAmount)]
        public int BattleFailAmount { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FactionMemberCode.CreatedAt)]
        public DateTime CreatedAt { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FactionMemberCode.UpdatedAt)]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// LastLoginAt, unlike CreatedAt and UpdatedAt, has no BsonDateTimeOptions, so the MongoDB
        /// driver reads it back with its default UTC kind.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionMemberCode.LastLoginAt)]
        public DateTime LastLoginAt { get; set; }
    }
}
