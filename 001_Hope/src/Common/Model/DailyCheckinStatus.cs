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

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        可领取 = 可签到,
        已漏签 = 可补签,
    }

}
