using MongoDB.Bson;
using Hope.Common.Protocol;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    /// <summary>
    /// One directed friend link per owner, so a mutual friendship needs two records.
    /// </summary>
    public class FriendEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FriendSegment.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)FriendSegment.FriendId)]
        public ObjectId FriendId { get; set; }

        [NetworkDataMember(Code = (byte)FriendSegment.CharacterId)]
        public byte CharacterId { get; set; }

        [NetworkDataMember(Code = (byte)FriendSegment.Name)]
        public string Name { get; set; }

        [NetworkDataMember(Code = (byte)FriendSegment.Level)]
        public int Level { get; set; }

        /// <summary>
        /// Unread count is a short, holding at most 32767.
        /// </summary>
        [NetworkDataMember(Code = (byte)FriendSegment.UnReadMessageCount)]
        public short UnReadMessageCount { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FriendSegment.CreatedAt)]
        public DateTime CreatedAt { get; set; }
    }
}
