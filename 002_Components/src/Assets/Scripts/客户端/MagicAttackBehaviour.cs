/*
 * Plays a caster's attack animation. At the hit moment it looks up the skill in
 * MetaTable<BattleInstructionObject> by FunctionId, and for area skills it spawns an effect
 * through Addressables. The base Play coroutine waits for SetPreActionDone. This class calls it at
 * once when the owner, target or skill is missing, or after a delay once the effect is handled.
 * The delay is 1.5 seconds by default and is replaced by the spawned effect's MagicEffect value
 * when that component is present.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Animancer;
using Assets.Scripts.视图;
using Components.Battle.Scripts;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Assets.Scripts.客户端
{
    public class MagicAttackBehaviour : BattleSingleUnitBehaviour
    {
        protected BattleItemViewModel Owner;
        protected BattleItemViewModel Target;

        public override void PreAction()
        {
            Owner = ClientUnits.FirstOrDefault(p => p.BattleUnitId == OwnerId);
            // A missing owner or target ends the pre-action straight away rather than leaving it
            // to the 20-second fallback that Start schedules in the base class.
            if (Owner == null)
            {
                SetPreActionDone();
                return;
            }

            Target = ClientUnits.FirstOrDefault(p => p.BattleUnitId == TargetId);
            if (Target == null)
            {
                SetPreActionDone();
                return;
            }

            HandlerPreAction(Owner.PlayAttack());
        }

        protected void OnAttackKeyEvent()
        {
            // Runs as the animation event, so the effect load starts at the hit moment and
            // proceeds as its own coroutine.
            StartCoroutine(LoadEffect());
        }

        IEnumerator LoadEffect()
        {
            // A null FunctionId ends the step; otherwise it is unboxed straight to int, so it
            // must hold a boxed int when the key event fires.
            if (FunctionId == null)
            {
                Debug.LogErrorFormat("Magic Function id is NULL");
                SetPreActionDone();
                yield break;
            }
            var skillId = (int)FunctionId;
            var skillMeta = MetaTable<BattleInstructionObject>.ItemList.FirstOrDefault(p => p.Id == skillId);
            if (skillMeta == null)
            {
                Debug.LogErrorFormat("Skill Id is NULL {0}", skillId);
                SetPreActionDone();
                yield break;
            }

            // Addressables key of the effect prefab, built from the skill's Effect name under the
            // 特效 folder.
            string path = "特效/" + skillMeta.Effect + ".prefab";

            float delay = 1.5f;
            // Area effects go to one side's center. Gain skills use the right center for a
            // friendly caster and the left center otherwise. Other skills use the opposite side,
            // so a friendly caster's damage skill lands at the left center.
            if (skillMeta.IsAOE)
            {
                Vector3 center = Vector3.zero;
                if (skillMeta.IsGain)
                {
                    if (Owner.Seat.ScreenCamp == BattleScreenCamp.友方)
                    {
                        Debug.LogFormat("--- --- A");
                        center = BattlePosition.Instance.RightCenterPosition;
                    }
                    else
                    {
                        Debug.LogFormat("--- --- B");
                        center = BattlePosition.Instance.LeftCenterPosition;
                    }
                }
                else
                {
                    if (Owner.Seat.ScreenCamp == BattleScreenCamp.友方)
                    {
                        Debug.LogFormat("--- --- C");
                        center = BattlePosition.Instance.LeftCenterPosition;
                    }
                    else
                    {
                        Debug.LogFormat("--- --- D");
                        center = BattlePosition.Instance.RightCenterPosition;
                    }
                }
                Debug.LogFormat("--- --- will show aoe magic at {0},{1},{2}", center, path, skillMeta.IsAOE);

                var handler = Addressables.InstantiateAsync(path, center, Quaternion.identity, BattleManager.Instance.CombatUnitContainer);
                // Waits for instantiation to finish before reading the spawned object's
                // MagicEffect component.
                yield return handler;
                var mEffect = handler.Result.GetComponent<MagicEffect>();
                if (mEffect != null)
                    delay = mEffect._触发伤害延时;
            }
            else
            {
                // Single-target skills spawn no effect here. Snapshot ids with no matching client
                // unit are skipped, and the step ends after the default 1.5-second delay.
                foreach (var item in Snapshots)
                {
                    var itemUnitId = item.Key;
                    var target = ClientUnits.FirstOrDefault(p => p.BattleUnitId == itemUnitId);
                    if (target == null)
                    {
                        continue;
                    }

                    if (FunctionId == null)
                    {
                        Debug.LogErrorFormat("Magic Function id is NULL");
                    }
                }
            }
            SetPreActionDone(delay);
        }

        protected void HandlerPreAction(AnimancerState state)
        {
            // The hit moment is the clip's first existing event time, or 0.5 when there is none;
            // clearing the events first leaves OnAttackKeyEvent as the only event.
            var happenAt = 0.5f;
            if (state.Events.Count > 0)
                happenAt = state.Events[0].normalizedTime;

            state.Events.RemoveAll();

            //伤害回调
            state.Events.Add(new AnimancerEvent(happenAt, OnAttackKeyEvent));

            state.Events.OnEnd += () => { };

        }
    }
}
