/*
 * Entity for one friend entry of an owner, tagged with FriendEntityCode codes and holding the
 * friend's id, character id, name, level and an unread message count.
 */
using MongoDB.Bson;
using Hope.Common.Protocol;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    public class FriendEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FriendEntityCode.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)FriendEntityCode.FriendId)]
        public ObjectId FriendId { get; set; }

        [NetworkDataMember(Code = (byte)FriendEntityCode.CharacterId)]
        public byte CharacterId { get; set; }

        [NetworkDataMember(Code = (byte)FriendEntityCode.Name)]
        public string Name { get; set; }

        [NetworkDataMember(Code = (byte)FriendEntityCode.Level)]
        public int Level { get; set; }

        /// <summary>
        /// A short, so the unread count tops out at 32,767; incrementing past that wraps to -32,768
        /// in an unchecked context.
        /// </summary>
        [NetworkDataMember(Code = (byte)FriendEntityCode.UnReadMessageCount)]
        public short UnReadMessageCount { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FriendEntityCode.CreatedAt)]
        public DateTime CreatedAt { get; set; }
    }
}
