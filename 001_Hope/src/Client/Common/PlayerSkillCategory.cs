/*
 * Sixteen byte-backed player skill kinds numbered 0 to 15 in declared order with no gaps, so a
 * value above 15 names no member.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 玩家技能类型
    /// </summary>
    public enum PlayerSkillCategory : byte
    {
        风 = 0,
        火 = 1,
        雷 = 2,
        水 = 3,
        魅惑 = 4,
        鬼火 = 5,
        遗忘 = 6,
        吸血 = 7,
        震慑 = 8,
        加防 = 9,
        加攻 = 10,
        加速 = 11,
        混 = 12,
        冰 = 13,
        睡 = 14,
        毒 = 15,
    }
}
