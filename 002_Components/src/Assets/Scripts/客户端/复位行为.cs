/*
 * Sends a unit back to its original local position for the 返回原位 behaviour type and ends the
 * behaviour when the tween completes. A wrong type, a missing owner or any exception ends it at
 * once instead.
 */
using Assets.Scripts.视图;
using DG.Tweening;
using Hope.Common.Code;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.客户端
{
    public class 复位行为 : BattleClientBehaviour
    {
        Tween dot;
        BattleItemViewModel _owner;
        float defaultDelay = 0.5f;
        public override void PreAction()
        {
            try
            {
                if (BehaviorType != BattleClientBehaviorTypeCode.返回原位)
                {
                    Debug.LogFormat("复位行为 与 {0} 不匹配", BehaviorType);
                    SetBehaviourDone();
                    return;
                }
                if (!TryGetOwner(out _owner))
                {
                    SetBehaviourDone();
                    return;
                }

                // A leftover TmpEffect is destroyed before moving, and nulling the field keeps a
                // later reset from trying to destroy it again.
                if (_owner.TmpEffect != null)
                {
                    Destroy(_owner.TmpEffect);
                    _owner.TmpEffect = null;
                }
                var pos = _owner.LocalOriginalPosition;
                var d = Math.Abs(_owner.Binder.transform.localPosition.x - pos.x);
                dot = _owner.Binder.transform.DOLocalMove(pos, GetMoveSecond(_owner.Binder.transform.localPosition, pos));
                // SetBehaviourDone is tied to the tween's completion, so the behaviour finishes
                // only when the unit has arrived.
                dot.onComplete += SetBehaviourDone;
            }
            catch (Exception ex)
            {
                Debug.LogFormat("{0}出错:{1}", this.GetType().Name, ex.Message);
                SetBehaviourDone();
            }
        }

        /// <summary>
        /// Duration is the x gap divided by 15 per second, clamped to 0.2–0.5 s; a gap of 4.5 gives
        /// 0.3 s.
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
        void OnDestroy()
        {
        }
    }
}
