/*
 * Requires an effect id from the record and then an owner, checked in that order; if either is
 * missing it logs the fact and ends the behaviour through SetBehaviourDone.
 */
using Assets.Scripts.视图;
using Hope.Common.Code;
using UnityEngine;

namespace Assets.Scripts.客户端
{
    public class 单体特效行为 : BattleClientBehaviour
    {
        public override void PreAction()
        {
            if (!TryGetEffectId(out var effectId))
            {
                Debug.LogErrorFormat("not found skill id");
                SetBehaviourDone();
                return;
            }
            if (!TryGetOwner(out var owner))
            {
                Debug.LogFormat("未找到owner");
                SetBehaviourDone();
                return;
            }
        }
    }
}
