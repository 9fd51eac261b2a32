/*
 * Byte-backed equipment quality tiers, numbered from 新手装备 at 0 to 仙器 at 3.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 装备品质
    /// </summary>
    public enum EquipmentQuality : byte
    {
        新手装备 = 0,
        高级装备 = 1,
        神兵 = 2,
        仙器 = 3,
    }
}
