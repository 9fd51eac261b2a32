/*
 * Escape instruction. Choosing it sends a targetless 逃跑 action at once, so target clicks do
 * nothing.
 */
using MongoDB.Bson;
using Peppermint.DataBinding;
using Hope.Common.Model;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
public class BI_逃跑 : BattleInstruction
{
    public override void OnInit()
    {
        SendAction("逃跑", null, BattleInstructionType.逃跑, 0);
    }
    public override void OnClickTarget(CombatSeat seat)
    {
    }
}
