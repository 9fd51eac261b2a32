/*
 * Defend instruction. OnInit sends a targetless 防御 action at once, but only when the instruction
 * table holds an entry named 防御. Target clicks are ignored.
 */
using MongoDB.Bson;
using Hope.Common.Model;
using Hope.Common.Code;
using System.Linq;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
public class BI_防御 : BattleInstruction
{
    public override void OnInit()
    {
       var meta = MetaTable<BattleInstructionObject>.ItemList.FirstOrDefault(p=>p.SkillName=="防御");
       
        if(meta!=null)
        {
            SendAction("防御", null, BattleInstructionType.防御, 0);
        }
    }
    public override void OnClickTarget(CombatSeat seat)
    {
    }
}
