namespace Hope.Common.Model
{
    /// <summary>
    /// Byte field codes 1 to 5 for a friend chat history record.
    /// </summary>
    public enum FriendChatHistoryEntityCode : byte
    {
        OwnerId = 1,
        FriendId = 2,
        Message = 3,
        FriendChatHistoryType = 4,
        CreatedAt = 5,
    }
}
