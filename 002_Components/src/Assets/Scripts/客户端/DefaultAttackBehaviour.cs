/*
 * Plays the owner's attack animation and marks the pre-action done at the animation's hit moment,
 * which lets the base Play coroutine move past its wait.
 */
using System.Linq;
using Animancer;
using Assets.Scripts.视图;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using UnityEngine;

namespace Assets.Scripts.客户端
{
    public class DefaultAttackBehaviour : BattleSingleUnitBehaviour
    {
        protected BattleItemViewModel Owner;

        public override void PreAction()
        {
            Owner = ClientUnits.FirstOrDefault(p => p.BattleUnitId == OwnerId);
            HandlerPreAction(Owner.PlayAttack());
        }

        protected void HandlerPreAction(AnimancerState state)
        {
            // The hit moment is the first existing event's normalized time, or halfway through the
            // clip when there is none; old events are cleared so this callback is the only one
            // left.
            var happenAt = 0.5f;
            if (state.Events.Count > 0)
                happenAt = state.Events[0].normalizedTime;

            state.Events.RemoveAll();

            state.Events.Add(new AnimancerEvent(happenAt, () => SetPreActionDone()));

            state.Events.OnEnd += () => { };
        }
    }
}
