/*
 * One stored chat message between an owner and a friend, with its FriendChatHistoryType and
 * creation time, each tagged with a FriendChatHistoryEntityCode code.
 */
using MongoDB.Bson;
using Hope.Common.Protocol;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    public class FriendChatHistoryEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FriendChatHistoryEntityCode.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)FriendChatHistoryEntityCode.FriendId)]
        public ObjectId FriendId { get; set; }

        /// <summary>
        /// Message has no initializer, so it is null until set.
        /// </summary>
        [NetworkDataMember(Code = (byte)FriendChatHistoryEntityCode.Message)]
        public string Message { get; set; }

        [NetworkDataMember(Code = (byte)FriendChatHistoryEntityCode.FriendChatHistoryType)]
        public FriendChatHistoryType FriendChatHistoryType { get; set; }

        /// <summary>
        /// The driver stores this as UTC and returns it as local time.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FriendChatHistoryEntityCode.CreatedAt)]
        public DateTime CreatedAt { get; set; }
    }
}
