/*
 * For the 怪物离场 type, removes the owner through BattleManager.RemoveBattleUnit and ends the
 * behaviour right away without waiting on any animation; a wrong type or a missing owner logs the
 * problem and ends it.
 */
using Assets.Scripts.视图;
using Components.Battle.Scripts;
using Hope.Common.Code;
using UnityEngine;

namespace Assets.Scripts.客户端
{
    public class 离场行为 : BattleClientBehaviour
    {
        public override void PreAction()
        {
            if (BehaviorType != BattleClientBehaviorTypeCode.怪物离场)
            {
                Debug.LogFormat("离场行为 与 {0} 不匹配", BehaviorType);
                SetBehaviourDone();
                return;
            }
            if (!TryGetOwner(out var owner))
            {
                Debug.LogFormat("未找到owner");
                SetBehaviourDone();
                return;
            }

            var hp = owner.Hp;
            BattleManager.Instance.RemoveBattleUnit(owner, 2);
            SetBehaviourDone();
        }
    }
}
