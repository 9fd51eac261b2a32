/*
 * OnShow sends 读取战斗技能条件 to the server with the configured skillType, whose byte values are 100 for
 * 人物 and 200 for 武将.
 */
using Components.Mmo.Scripts;
using Hope.Common;
using Hope.Common.Code;
using UnityEngine;

public class LoadBattleSkill : MonoBehaviour
{
    public static LoadBattleSkill Instance;

    public enum SkillType : byte
    {
        人物 = 100,
        武将 = 200,
    }

    public SkillType skillType;

    public void OnShow()
    {
        NetworkFactory.SendOperation(OperationCode.读取战斗技能条件, skillType);
    }
}
