namespace Hope.Common.Code
{
    /// <summary>
    /// 活动菜单动作: sent as a byte after the activity id with 活动_页面交互.
    /// </summary>
    public enum HopeActivityMenuAction : byte
    {
        基础数据 = 1,
        个人联赛_匹配 = 2,
        个人联赛_取消匹配 = 3
    }
}
