namespace Hope.Common.Model
{
    /// <summary>
    /// Byte-backed side marker for a chat history record; the stored value is 0 or 1, so
    /// renumbering would misread saved history.
    /// </summary>
    public enum FriendChatHistoryType : byte
    {
        发送方 = 0,

        接收方 = 1,

        /// <summary>
        /// The client's name for the own side of a chat; it shares 发送方's value.
        /// </summary>

        Self = 发送方,
    }
}
