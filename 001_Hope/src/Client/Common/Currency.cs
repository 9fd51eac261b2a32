/*
 * Five byte-backed currency kinds numbered 0 to 4, starting at 银币.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 货币种类
    /// </summary>
    public enum Currency : byte
    {
        银币 = 0,
        元宝 = 1,
        银两 = 2,
        伏魔积分 = 3,
        好心值 = 4
    }
}
