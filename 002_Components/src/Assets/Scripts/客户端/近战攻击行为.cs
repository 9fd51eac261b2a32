/*
 * Runs a melee attack for the 近战攻击动作表演 type. The owner walks up to the target if they stand apart,
 * then plays its attack; at the hit moment the behaviour is marked done and the base
 * OnAttackEffect runs. The owner and the target are looked up in that order, and a missing one or
 * an exception logs the problem and ends the behaviour at once. The walk tween is kept in dot.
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
    public class 近战攻击行为 : BattleClientBehaviour
    {
        BattleItemViewModel _owner;
        BattleItemViewModel _target;

        Tween dot;
        Vector3 targetPosition;
        public override void PreAction()
        {
            try
            {
                if (BehaviorType != BattleClientBehaviorTypeCode.近战攻击动作表演)
                {
                    Debug.LogFormat("近战攻击行为与{0}不匹配", BehaviorType);
                    SetBehaviourDone();
                    return;
                }
                if (!TryGetOwner(out var owner))
                {
                    Debug.LogFormat("未找到owner");
                    SetBehaviourDone();
                    return;
                }
                _owner = owner;

                if (!TryGetTarget(out var target))
                {
                    Debug.LogFormat("目标丢失了");
                    SetBehaviourDone();
                    return;
                }
                _target = target;

                // Units at least 0.2 apart on x walk and stop 0.2 short on the owner's side. An
                // owner at x -4 and a target at x 3 stop at 2.8, leaving a 6.8 gap and a move of
                // about 0.45 s.
                if (Math.Abs(_owner.Binder.transform.localPosition.x - _target.Binder.transform.localPosition.x) >= 0.2)
                {
                    targetPosition = _target.Binder.transform.localPosition;

                    if (_owner.Binder.transform.localPosition.x > targetPosition.x)
                    {
                        targetPosition.x += 0.2f;
                    }
                    else
                    {
                        targetPosition.x -= 0.2f;
                    }
                    var offsetX = Math.Abs(_owner.Binder.transform.localPosition.x - targetPosition.x);
                    dot = _owner.Binder.transform.DOLocalMove(targetPosition, GetMoveSecond(_owner.Binder.transform.localPosition, targetPosition));
                    // The attack begins only in the tween's completion callback, so it cannot
                    // start mid-walk.
                    dot.onComplete += () =>
                    {
                        HandlerPreAction(_owner.Model.PlayAttack());
                    };
                }
                else
                {
                    HandlerPreAction(_owner.Model.PlayAttack());
                }

            }
            catch (Exception ex)
            {
                Debug.LogFormat("{0}出错:{1}", this.GetType().Name, ex.Message);
                SetBehaviourDone();

            }
        }
        void OnDestroy()
        {
        }
        protected void HandlerPreAction(AnimancerState state)
        {
            // The hit moment is the clip's first event time, or 0.5 when there is none. Both
            // callbacks below share that moment, so ending the behaviour and applying the hit
            // effect happen at the same point.
            var happenAt = 0.5f;
            if (state.Events.Count > 0)
                happenAt = state.Events[0].normalizedTime;

            state.Events.RemoveAll();
            //移动回调
            state.Events.Add(new AnimancerEvent(happenAt, SetBehaviourDone));
            //伤害回调
            state.Events.Add(new AnimancerEvent(happenAt, OnAttackEffect));

            state.Events.OnEnd += () => { };
        }
        /// <summary>
        /// The x gap divided by 15 per second, clamped to 0.2–0.5 s.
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
