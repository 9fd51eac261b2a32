/// <summary>
/// 战斗指令的所属: whose props or skills a battle instruction uses. Sent as a byte with PropList,
/// with the values LoadBattleSkill.SkillType sends for the same two owners.
/// </summary>
public enum BiOwner : byte
{
    人物 = (byte)LoadBattleSkill.SkillType.人物,
    武将 = (byte)LoadBattleSkill.SkillType.武将
}
