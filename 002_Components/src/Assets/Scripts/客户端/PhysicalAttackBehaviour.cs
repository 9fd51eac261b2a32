/*
 * Moves an attacker beside its target when they stand apart, then plays the attack. At the hit
 * moment it marks the pre-action done and calls the target's 暴击. A missing owner is logged as an
 * error, and both a missing owner and a missing target end the step at once.
 */
using Animancer;
using Assets.Scripts.视图;
using DG.Tweening;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.客户端
{
    public class PhysicalAttackBehaviour : BattleSingleUnitBehaviour
    {
        protected BattleItemViewModel Owner;
        protected BattleItemViewModel Target;

        public override void PreAction()
        {
            Owner = ClientUnits.FirstOrDefault(p => p.BattleUnitId == OwnerId);
            if (Owner == null)
            {
                Debug.LogErrorFormat("物理攻击的攻击方丢失，致命错误，请修正。{0}", OwnerId);
                SetPreActionDone();
                return;
            }

            Target = ClientUnits.FirstOrDefault(p => p.BattleUnitId == TargetId);
            if (Target == null)
            {
                SetPreActionDone();
                return;
            }

            //非同排
            if (Math.Abs(Owner.Binder.transform.localPosition.x - Target.Binder.transform.localPosition.x) > 1)
            {
                // Only units more than 1 apart on x walk, and they stop 0.5 short on the owner's
                // side. An owner at x 5 and a target at x 1 stop at x 1.5, leaving a 3.5 gap and a
                // move time of about 0.23 s.
                var targetPosition = Target.Binder.transform.localPosition;
                if (Owner.Binder.transform.localPosition.x > targetPosition.x)
                {
                    targetPosition.x += 0.5f;
                }
                else
                {
                    targetPosition.x -= 0.5f;
                }
                var offsetX = Math.Abs(Owner.Binder.transform.localPosition.x - targetPosition.x);
                var dot = Owner.Binder.transform.DOLocalMove(targetPosition, GetMoveSecond(Owner.Binder.transform.localPosition, targetPosition));
                // The attack starts only after the walk completes; units within 1 on x attack
                // where they stand.
                dot.onComplete += () =>
                {
                    HandlerPreAction(Owner.PlayAttack());
                };
                return;
            }
            HandlerPreAction(Owner.PlayAttack());
        }

        protected void HandlerPreAction(AnimancerState state)
        {
            // The hit moment is halfway through the clip unless the clip already has an event; old
            // events are cleared so only this callback runs.
            var happenAt = 0.5f;
            if (state.Events.Count > 0)
                happenAt = state.Events[0].normalizedTime;

            state.Events.RemoveAll();

            //伤害回调
            state.Events.Add(new AnimancerEvent(happenAt, () =>
            {
                SetPreActionDone();
                Target.暴击();
            }));

            state.Events.OnEnd += () => { };

        }

        /// <summary>
        /// The x gap divided by 15 per second, kept between 0.2 and 0.5 s; a gap of 3 gives exactly
        /// 0.2 s.
        /// </summary>
        float GetMoveSecond(Vector3 from, Vector3 to)
        {
            int _单位时间移动距离 = 15;
            var second = (float)Math.Abs(from.x - to.x) / _单位时间移动距离;
            if (second < 0.2)
            {
                second = 0.2f;
            }
            else if (second > 0.5)
            {
                second = 0.5f;
            }
            return second;
        }
    }
}
