namespace Hope.Common.Code
{
    /// <summary>
    /// 战斗指令参数: keys of one skill in the battle skill list, the same keys
    /// BattleSkillViewModel reads as 1 and 2.
    /// </summary>
    public enum BattleInstructionParam : byte
    {
        SkillId = 1,
        MP = 2
    }
}
