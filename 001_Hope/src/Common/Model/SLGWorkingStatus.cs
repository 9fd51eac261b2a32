namespace Hope.Common.Model
{
    /// <summary>
    /// Byte-backed building work state with values 0 to 3.
    /// </summary>
    public enum SLGWorkingStatus : byte
    {
        空闲中 = 0,

        升级中 = 1,

        生产中 = 2,

        待领取 = 3,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        空闲 = 空闲中,
        被升级中 = 升级中,
        Upgrading = 升级中,
        Producting = 生产中
    }
}
