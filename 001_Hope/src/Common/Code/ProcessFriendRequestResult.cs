namespace Hope.Common.Code
{
    /// <summary>
    /// 处理好友申请结果: sent as a byte after the request id.
    /// </summary>
    public enum ProcessFriendRequestResult : byte
    {
        Accepted = 1,
        Reject = 2
    }
}
