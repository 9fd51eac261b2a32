using MongoDB.Bson;
using Hope.Common.Protocol;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    /// <summary>
    /// One chat message between owner and friend, where the type says which way it went or what
    /// kind it is.
    /// </summary>
    public class FriendChatHistoryEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)FriendChatHistorySegment.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)FriendChatHistorySegment.FriendId)]
        public ObjectId FriendId { get; set; }

        [NetworkDataMember(Code = (byte)FriendChatHistorySegment.Message)]
        public string Message { get; set; }

        [NetworkDataMember(Code = (byte)FriendChatHistorySegment.FriendChatHistoryType)]
        public FriendChatHistoryType FriendChatHistoryType { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        [NetworkDataMember(Code = (byte)FriendChatHistorySegment.CreatedAt)]
        public DateTime CreatedAt { get; set; }
    }
}
