/*
 * Plays the owner's attack and, at its hit moment, loads the MeteorStrike effect at the center of
 * one side through the base LoadEffect, under the combat unit container. A friendly caster aims at
 * the left center and any other caster at the right center. A missing owner or an exception logs
 * the problem and ends the behaviour at once.
 */
using System;
using Animancer;
using Assets.Scripts.视图;
using Components.Battle.Scripts;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using UnityEngine;
namespace Assets.Scripts.客户端
{
    public class 天雷怒火行为 : BattleClientBehaviour
    {
        Vector3 targetPosition;
        public override void PreAction()
        {
            try
            {
                if (!TryGetOwner(out var owner))
                {
                    Debug.LogFormat("未找到owner");
                    SetBehaviourDone();
                    return;
                }
                UpdateUnit();
                if (owner.Seat.ScreenCamp == BattleScreenCamp.友方)
                {
                    targetPosition = BattlePosition.Instance.LeftCenterPosition;
                }
                else
                {
                    targetPosition = BattlePosition.Instance.RightCenterPosition;
                }

                HandlerPreAction(owner.PlayAttack());

            }
            catch (Exception ex)
            {
                Debug.LogFormat("{0}出错:{1}", this.GetType().Name, ex.Message);
                SetBehaviourDone();
            }
        }

        protected void HandlerPreAction(AnimancerState state)
        {
            // The first event's time in the clip is the hit moment, or 0.5 when there is none;
            // clearing events leaves the effect callback as the only one.
            var happenAt = 0.5f;
            if (state.Events.Count > 0)
                happenAt = state.Events[0].normalizedTime;

            state.Events.RemoveAll();

            //伤害回调
            state.Events.Add(new AnimancerEvent(happenAt, () =>
            {
                StartCoroutine(LoadEffect("MeteorStrike", targetPosition, BattleManager.Instance.CombatUnitContainer));
            }));

            state.Events.OnEnd += () => { };

        }
    }
}
