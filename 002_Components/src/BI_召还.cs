/*
 * Recall battle instruction: on init it sends a CallBack action with no target id, but only when
 * the meta table has an instruction named "召还"; target clicks are ignored.
 */
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Debug = UnityEngine.Debug;

public class BI_召还:BattleInstruction
{

    public override void OnInit()
    {
        var meta = MetaTable<BattleInstructionObject>.ItemList.FirstOrDefault(
            p => p.SkillName == "召还");
        
        
        if (meta != null)
        {
            SendAction("召还",null,Hope.Common.Model.BattleInstructionType.CallBack,0,0, ObjectId.Empty);
        }
    }


    public override void OnClickTarget(CombatSeat seat)
    {
    }
}
