/*
 * Physical-attack instruction. OnInit asks the player to pick a target, and clicking a target
 * sends a 物理攻击 action only if the instruction table has an entry named 物理攻击.
 */
using MongoDB.Bson;
using Hope.Common.Model;
using Hope.Common.Code;
using System.Linq;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
public class BI_物理攻击 : BattleInstruction
{
    public override void OnInit()
    {
        ShowSelectTarget("选择人物攻击目标","物理攻击","对敌人造成物理伤害");
    }
    public override void OnClickTarget(CombatSeat seat)
    {
        var meta = MetaTable<BattleInstructionObject>.ItemList.FirstOrDefault(p=>p.SkillName=="物理攻击");
        if(meta!=null)
        {
            SendAction("物理攻击",seat, BattleInstructionType.物理攻击,0);
        }
    }
}
