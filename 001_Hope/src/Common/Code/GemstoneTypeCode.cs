/*
 * Gemstone types, int-backed and implicitly numbered 0 to 4.
 */
namespace Hope.Common.Code
{
    /// <summary>
    /// 宝石类型代码
    /// </summary>
    public enum GemstoneTypeCode
    {
        红宝石,
        蓝宝石,
        绿宝石,
        黄宝石,
        黑宝石
    }
}
