namespace Hope.Common.Code
{
    /// <summary>
    /// 1-5 are 后排 and 6-10 are 前排. Slot = value - 5 for 前排, e.g. 前排_3 = 8.
    /// </summary>
    public enum TeamPositionCode : byte
    {
        未分配 = 0,
        后排_1 = 1,
        后排_2 = 2,
        后排_3 = 3,
        后排_4 = 4,
        后排_5 = 5,
        前排_1 = 6,
        前排_2 = 7,
        前排_3 = 8,
        前排_4 = 9,
        前排_5 = 10,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value. 空闲 is a
        /// general on the bench, that is with no position.
        /// </summary>
        前排1 = 前排_1,
        前排2 = 前排_2,
        前排3 = 前排_3,
        前排4 = 前排_4,
        前排5 = 前排_5,
        后排1 = 后排_1,
        后排2 = 后排_2,
        后排3 = 后排_3,
        后排4 = 后排_4,
        后排5 = 后排_5,
        空闲 = 未分配,
    }
}
