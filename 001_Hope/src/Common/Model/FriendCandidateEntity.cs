using MongoDB.Bson;
using Hope.Common.Protocol;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    /// <summary>
    /// Pending friend request to the owner, holding a snapshot of the candidate's display fields.
    /// </summary>
    public class FriendCandidateEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FriendCandidateSegment.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)FriendCandidateSegment.CandidateId)]
        public ObjectId CandidateId { get; set; }

        [NetworkDataMember(Code = (byte)FriendCandidateSegment.CharacterId)]
        public byte CharacterId { get; set; }

        [NetworkDataMember(Code = (byte)FriendCandidateSegment.Name)]
        public string Name { get; set; }

        [NetworkDataMember(Code = (byte)FriendCandidateSegment.Level)]
        public int Level { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FriendCandidateSegment.CreatedAt)]
        public DateTime CreatedAt { get; set; }

    }
}
