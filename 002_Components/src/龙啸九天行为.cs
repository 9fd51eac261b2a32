/*
 * Plays the owner's attack animation. At the clip's first event time, or halfway if it has none,
 * it starts loading the MagicMissileBarrage effect at the centre of one side, inside the combat
 * unit container. The side depends on the owner's camp: a 友方 owner targets the left centre, and
 * any other owner targets the right.
 */
using Hope.Common.Code;
using UnityEngine;
using System;
using Hope.Common.Meta.Model;
using DG.Tweening;
using Animancer;
using Debug = UnityEngine.Debug;

public class 龙啸九天行为 : BattleClientBehaviour
{
    /// <summary>
    /// Set in PreAction before the animation starts, and read later by the animation event
    /// callback.
    /// </summary>
    private Vector3 targetPosition;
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

            // Only 友方 picks the left centre, so every other camp value falls to the right centre.
            if (owner.Seat.ScreenCamp == Components.Battle.Scripts.BattleScreenCamp.友方)
            {
                targetPosition = BattlePosition.Instance.LeftCenterPosition;
            }
            else
            {
                targetPosition = BattlePosition.Instance.RightCenterPosition;
            }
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
        var time = 0.5f;
        if (state.Events.Count > 0)
        {
            time = state.Events[0].normalizedTime;
        }
        // The original events are replaced by the effect launch. Unlike the ranged attack, this
        // callback does not call SetBehaviourDone; in this class that call appears only on the
        // failure paths.
        state.Events.RemoveAll();
        state.Events.Add(new AnimancerEvent(time, () =>
        {
            StartCoroutine(LoadEffect("MagicMissileBarrage", targetPosition, Components.Battle.Scripts.BattleManager.Instance.CombatUnitContainer));
        }));

        state.Events.OnEnd += () =>
        {
        };
    }
}
