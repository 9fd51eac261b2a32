namespace Hope.Common.Model
{
    /// <summary>
    /// Byte code for a map menu action with values 0 to 11; sent as the number.
    /// </summary>
    public enum SLGMenuType : byte
    {
        采集 = 0,
        攻击 = 1,
        侦查 = 2,
        协防 = 3,
        进入 = 4,
        详情 = 5,
        迁城 = 6,
        召回 = 7,
        返回 = 8,
        加速 = 9,
        观战 = 10,
        元宝加速 = 11,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        采矿 = 采集,
        伐木 = 采集,
        驻防 = 协防,
    }
}
