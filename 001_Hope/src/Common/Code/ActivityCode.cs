namespace Hope.Common.Code
{
    /// <summary>
    /// 活动代码: sent as a byte with the activity id when entering an activity.
    /// </summary>
    public enum ActivityCode : byte
    {
        通天塔 = 1
    }
}
