/*
 * For the 被攻击行为 type, plays damage feedback, calls UpdateUnit, and then plays either a hurt or a
 * death animation, ending the behaviour when that animation ends. A wrong type, a missing owner or
 * an exception ends it at once.
 */
using Assets.Scripts.视图;
using Components.Battle.Scripts;
using Hope.Common.Code;
using System;
using UnityEngine;

namespace Assets.Scripts.客户端
{
    public class 被攻击行为 : BattleClientBehaviour
    {
        public override void PreAction()
        {
            try
            {
                if (BehaviorType != BattleClientBehaviorTypeCode.被攻击行为)
                {
                    Debug.LogFormat("被攻击行为 与 {0} 不匹配", BehaviorType);
                    SetBehaviourDone();
                    return;
                }
                if (!TryGetOwner(out var owner))
                {
                    Debug.LogFormat("未找到owner");
                    SetBehaviourDone();
                    return;
                }
                BattleManager.Instance.PlayDamageFeedback();

                UpdateUnit();
                // Hp is read after UpdateUnit. Above zero plays the damage clip and passes false,
                // since Hp is positive in that branch; zero or less switches to the death clip.
                if (owner.Hp > 0)
                {
                    owner.Model.PlayDamage(owner.Hp <= 0).Events.OnEnd += SetBehaviourDone;
                }
                else
                {
                    owner.Model.SwitchDie().Events.OnEnd += SetBehaviourDone;
                }
            }
            catch (Exception ex)
            {
                Debug.LogFormat("{0}出错:{1}", this.GetType().Name, ex.Message);
                SetBehaviourDone();
            }
        }
    }
}
