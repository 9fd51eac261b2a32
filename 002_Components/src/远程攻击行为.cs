/*
 * Ranged attack behaviour. After checking the behaviour type, owner and target, it plays the
 * owner's attack animation. The behaviour completes at the clip's first event time, or halfway
 * through the clip if it has no events, so it stays pending until the animation reaches that
 * point.
 */
using Assets.Scripts.视图;
using Hope.Common.Code;
using Animancer;
using Hope.Common.Model;
using UnityEngine;
public class 远程攻击行为 : BattleClientBehaviour
{
    public override void PreAction()
    {
        try
        {
            if (BehaviorType != BattleClientBehaviorTypeCode.远程攻击)
            {
                Debug.LogFormat("远程攻击行为 与 {0} 不匹配", BehaviorType);
                SetBehaviourDone();
                return;
            }

            if (!TryGetOwner(out var owner))
            {
                Debug.LogFormat("未找到owner");
                SetBehaviourDone();
                return;
            }

            if (!TryGetTarget(out var target))
            {
                Debug.LogFormat("目标丢失了");
                SetBehaviourDone();
                return;
            }
            // target is only checked for presence and is not otherwise used here.
            var state = owner.Model.PlayAttack();
            HandlerPreAction(state);
        }
        catch (System.Exception e)
        {
            Debug.LogFormat("{0}出错:{1}", GetType().Name, e.Message);
            SetBehaviourDone();
        }
    }



    protected void HandlerPreAction(AnimancerState state)
    {
        // Times are normalized, so 0.5 is the middle of the clip. If the clip has events, the
        // first event's time is used instead, for example 0.3.
        var time = 0.5f;
        if (state.Events.Count > 0)
        {
            time = state.Events[0].normalizedTime;
        }
        // All original events are dropped, so the completion callback is the only event left on
        // this state.
        state.Events.RemoveAll();
        state.Events.Add(new AnimancerEvent(time, SetBehaviourDone));

        state.Events.OnEnd += () =>
        {
        };
    }
}
