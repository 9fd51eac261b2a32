namespace Hope.Common.Model
{
    /// <summary>
    /// 不可用 is 0, so an unset day reads as 不可用.
    /// </summary>
    public enum DailyCheckinStatus : byte
    {
        不可用 = 0,

        可签到 = 1,

        已签到 = 2,

        可补签 = 3,
    }

}
