/*
 * Byte-backed partner inventory tabs: 全部 is 0, then the others take 1 to 3.
 */
namespace Hope.Common.Code
{
    /// <summary>
    /// 伙伴物品页签
    /// </summary>
    public enum AnimalInventoryPageTab : byte
    {
        全部 = 0,
        经验丹 = 1,
        神兵 = 2,
        仙器 = 3
    }
}
