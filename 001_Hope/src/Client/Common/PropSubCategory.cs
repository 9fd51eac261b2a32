/*
 * Byte-backed prop subcategories numbered 1 to 15 with no gaps: the five 神兵 levels take 4 to 8 and
 * the five 仙器 stages take 11 to 15.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 道具子类型
    /// </summary>
    public enum PropSubCategory : byte
    {
        一般物品=1,
        新手装备=2,
        高级装备=3,
        一级神兵=4,
        二级神兵=5,
        三级神兵=6,
        四级神兵=7,
        五级神兵=8,
        消耗类物品=9,
        五行被动技能培养道具=10,
        一阶仙器 = 11,
        二阶仙器 = 12,
        三阶仙器 = 13,
        四阶仙器 = 14,
        五阶仙器 = 15,



    }
}
