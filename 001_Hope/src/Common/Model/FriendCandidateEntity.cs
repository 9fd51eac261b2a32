/*
 * Entity linking an owner id to a candidate id along with the candidate's character id, name and
 * level, each tagged with a FriendCandidateEntityCode code.
 */
using MongoDB.Bson;
using Hope.Common.Protocol;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    public class FriendCandidateEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FriendCandidateEntityCode.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)FriendCandidateEntityCode.CandidateId)]
        public ObjectId CandidateId { get; set; }

        /// <summary>
        /// CharacterId is a byte, matching FriendEntity.CharacterId.
        /// </summary>
        [NetworkDataMember(Code = (byte)FriendCandidateEntityCode.CharacterId)]
        public byte CharacterId { get; set; }

        [NetworkDataMember(Code = (byte)FriendCandidateEntityCode.Name)]
        public string Name { get; set; }

        [NetworkDataMember(Code = (byte)FriendCandidateEntityCode.Level)]
        public int Level { get; set; }

        /// <summary>
        /// CreatedAt has no initializer, so it is DateTime.MinValue until set, and it reads back as
        /// local time.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FriendCandidateEntityCode.CreatedAt)]
        public DateTime CreatedAt { get; set; }

    }
}
