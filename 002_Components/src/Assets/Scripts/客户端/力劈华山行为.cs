/*
 * Handles the 特效行为功能 behaviour type. After checking the type and the owner, it calls UpdateUnit,
 * keeps the owner and ends the behaviour after a fixed half-second wait. Any other type, a missing
 * owner or an exception ends it at once.
 */
using Assets.Scripts.视图;
using Hope.Common.Code;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.客户端
{
    public class 力劈华山行为 : BattleClientBehaviour
    {
        BattleItemViewModel _owner;
        public override void PreAction()
        {
            try
            {
                if (BehaviorType != BattleClientBehaviorTypeCode.特效行为功能)
                {
                    Debug.LogFormat("开山斩行为行为与{0}不匹配", BehaviorType);
                    SetBehaviourDone();
                    return;
                }
                if (!TryGetOwner(out var owner))
                {
                    Debug.LogFormat("未找到owner");
                    SetBehaviourDone();
                    return;
                }
                UpdateUnit();
                _owner = owner; ;
                StartCoroutine(StartAnimation());
            }
            catch (Exception ex)
            {
                Debug.LogFormat("{0}出错:{1}", this.GetType().Name, ex.Message);
                SetBehaviourDone();
            }
        }

        IEnumerator StartAnimation()
        {
            // No animation is played here; this half-second wait alone decides when
            // SetBehaviourDone runs.
            yield return new WaitForSeconds(0.5f);
            SetBehaviourDone();
        }
    }
}
