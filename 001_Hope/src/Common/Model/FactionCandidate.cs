using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    /// <summary>
    /// A pending request to join a faction, holding a snapshot of the applicant's name, level and
    /// race.
    /// </summary>
    public class FactionCandidate : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FactionCandidateSegment.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)FactionCandidateSegment.PlayerName)]
        public string PlayerName { get; set; }

        /// <summary>
        /// Level is a byte here while other records use int, so it caps at 255.
        /// </summary>
        [NetworkDataMember(Code = (byte)FactionCandidateSegment.PlayerLevel)]
        public byte PlayerLevel { get; set; }

        [NetworkDataMember(Code = (byte)FactionCandidateSegment.PlayerRace)]
        public RaceTypeCode PlayerRace { get; set; }

        [NetworkDataMember(Code = (byte)FactionCandidateSegment.FactionId)]
        public ObjectId FactionId { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FactionCandidateSegment.CreatedAt)]
        public DateTime CreatedAt { get; set; }
    }
}
