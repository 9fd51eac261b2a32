namespace Hope.Common.Code
{
    /// <summary>
    /// 玩家在线状态: a friend entry's online flag (FriendEntityCode.IsOnline), unboxed straight to this
    /// type, so the value travels as a byte.
    /// </summary>
    public enum PlayerOnlineStatus : byte
    {
        Online = 1
    }
}
