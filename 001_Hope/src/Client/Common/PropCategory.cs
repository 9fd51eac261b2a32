/*
 * Five byte-backed prop categories numbered 0 to 4.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 道具类型
    /// </summary>
    public enum PropCategory : byte
    {
        物品=0,
        装备=1,
        材料=2,
        药品=3,
        技能=4
    }
}
