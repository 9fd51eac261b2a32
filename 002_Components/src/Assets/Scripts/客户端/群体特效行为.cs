/*
 * Plays the owner model's attack and, at the hit moment, loads an effect whose prefab name is the
 * EffectTypeCode name of the record's effect id. The effect is placed at the left center for a
 * friendly caster and at the right center otherwise. A missing owner or an exception ends the
 * behaviour at once.
 */
using System;
using Animancer;
using Assets.Scripts.视图;
using Components.Battle.Scripts;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
namespace Assets.Scripts.客户端
{
    public class 群体特效行为 : BattleClientBehaviour
    {
        Vector3 targetPosition;
        byte effectId;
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
                TryGetEffectId(out this.effectId);
                UpdateUnit();
                if (owner.Seat.ScreenCamp == BattleScreenCamp.友方)
                {
                    targetPosition = BattlePosition.Instance.LeftCenterPosition;
                }
                else
                {
                    targetPosition = BattlePosition.Instance.RightCenterPosition;
                }

                HandlerPreAction(owner.Model.PlayAttack());
            }
            catch (Exception ex)
            {
                Debug.LogFormat("{0}出错:{1}", this.GetType().Name, ex.Message);
                SetBehaviourDone();
            }
        }

        protected void HandlerPreAction(AnimancerState state)
        {
            // The default hit moment is 9% into the clip, earlier than the 0.5 used elsewhere; an
            // existing first event still overrides it.
            var happenAt = 0.09f;
            if (state.Events.Count > 0)
                happenAt = state.Events[0].normalizedTime;

            state.Events.RemoveAll();

            //伤害回调
            state.Events.Add(new AnimancerEvent(happenAt, () =>
            {
                // Casting to EffectTypeCode and calling ToString gives the enum member's name; a
                // value with no defined member yields its number as text.
                StartCoroutine(LoadEffect(((EffectTypeCode)effectId).ToString(), targetPosition, BattleManager.Instance.CombatUnitContainer));
            }));

            state.Events.OnEnd += () => { };
        }
    }
}
