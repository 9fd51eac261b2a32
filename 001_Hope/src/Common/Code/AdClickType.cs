/*
 * Byte-backed ad click kinds; 挖元宝 and 挖水晶 take 1 and 2 implicitly.
 */
namespace Hope.Common.Code
{
    public enum AdClickType : byte
    {
        特权广告 = 0,
        挖元宝,
        挖水晶
    }
}
