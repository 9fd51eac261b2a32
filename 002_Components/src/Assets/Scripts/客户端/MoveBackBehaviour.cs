/*
 * Tweens a unit back to its LocalOriginalPosition and doubles as an IEnumerator that a coroutine
 * can yield on. MoveNext returns true until the tween's completion callback sets _isReached, so
 * nothing ends until MoveTo has been called and the move has finished; the component then destroys
 * itself.
 */
using Assets.Scripts.视图;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.客户端
{
    public class MoveBackBehaviour : MonoBehaviour, IEnumerator
    {
        bool _isReached = false;
        public void MoveTo(BattleItemViewModel unit)
        {
            Vector3 pos = unit.LocalOriginalPosition;
            Debug.LogFormat("{0} will move to {1}", unit.BattleUnitId, unit.LocalOriginalPosition);
            float d = Math.Abs(unit.Binder.transform.localPosition.x - pos.x);
            var dot = unit.Binder.transform.DOLocalMove(pos, GetMoveSecond(unit.Binder.transform.localPosition, pos));
            dot.onComplete += () =>
            {
                _isReached = true;
                Destroy(this);
            };
        }

        /// <summary>
        /// Move time is the x-distance divided by 15 units per second, clamped to 0.2–0.5 s. A gap
        /// of 6 gives 0.4 s, a gap of 1.5 gives 0.2 s and a gap of 9 gives 0.5 s.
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
        public bool MoveNext()
        {
            return !_isReached;
        }

        public void Reset()
        {

        }

        public object Current => null;
    }
}
