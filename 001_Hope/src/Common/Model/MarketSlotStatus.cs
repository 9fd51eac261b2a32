namespace Hope.Common.Model
{
    // 此状态为自由市场上架的物品使用
    public enum MarketSlotStatus : byte
    {
        /// <summary>
        /// Byte-backed listing state with values 0 to 5; the numbers are persisted, so reordering
        /// members would change stored listings.
        /// </summary>
        空闲中 = 0,

        公示期 = 1,

        出售中 = 2,

        已到期 = 3,

        已售罄 = 4,

        排队中 = 5,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        Open = 空闲中,
    }
}
