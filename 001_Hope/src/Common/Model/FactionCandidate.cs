/*
 * Entity linking a player's id, name, level and race to a faction id, each tagged with a
 * FactionCandidateCode code; FactionInvitation reuses the same enum.
 */
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    public class FactionCandidate : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FactionCandidateCode.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)FactionCandidateCode.PlayerName)]
        public string PlayerName { get; set; }

        /// <summary>
        /// PlayerLevel is a byte, capping levels at 255; FactionMemberEntity.Level is also a byte,
        /// while FriendEntity.Level is an int.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionCandidateCode.PlayerLevel)]
        public byte PlayerLevel { get; set; }

        [NetworkDataMember(Code = (byte)FactionCandidateCode.PlayerRace)]
        public RaceTypeCode PlayerRace { get; set; }

        [NetworkDataMember(Code = (byte)FactionCandidateCode.FactionId)]
        public ObjectId FactionId { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FactionCandidateCode.CreatedAt)]
        public DateTime CreatedAt { get; set; }
    }
}
