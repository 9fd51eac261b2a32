namespace Hope.Common.Code
{
    /// <summary>
    /// Short-backed activity status codes, 0 through 3; 未激活 is the default.
    /// </summary>
    public enum TapActivityStatus : short
    {
        未激活 = 0,
        已上线 = 1,
        审核中 = 2,
        已结束 = 3,
    }
}
