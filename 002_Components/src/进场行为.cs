/*
 * Handles an entry behaviour. It checks the behaviour type, reads the unit id stored under key 1
 * and removes any unit already registered under that id. It then deserializes the full unit
 * snapshot from the same dictionary and adds it at the seat BattleManager picks. Each exit path,
 * including the catch, calls SetBehaviourDone, so the behaviour is marked done even when the data
 * is bad.
 */
using Assets.Scripts.视图;
using Hope.Common.Code;
using Hope.Common.Protocol;
using UnityEngine;
using System.Linq;

public class 进场行为 : BattleClientBehaviour
{
    float defaultDelay = 0.5f;
    public override void PreAction()
    {
        try
        {
            if (BehaviorType != BattleClientBehaviorTypeCode.进场)
            {
                Debug.LogFormat("进场行为 与 {0} 不匹配", BehaviorType);
                SetBehaviourDone();
                return;
            }

            if (!Dic.TryGetValue(1, out var value))
            {
                Debug.LogFormat("进场行为 未找到owner");
                SetBehaviourDone();
                return;
            }
            // The cast throws if key 1 holds another type. The catch below then logs the error and
            // completes the behaviour.
            var owner = (Hope.Common.Model.BattleUnitId)value;
            if(!owner.IsValid())
            {
                Debug.LogFormat("进场行为 未找到owner");
                SetBehaviourDone();
                return;
            }

            // 先移除
            var oldModel = Components.Battle.Scripts.BattleManager.Instance.BattleItemViewModelList.FirstOrDefault(p => p.BattleUnitId == owner);
            // Any existing view for this id is removed before the new unit is added, so a
            // re-entering unit replaces its old model instead of appearing beside it.
            if (oldModel != null)
            {
                Components.Battle.Scripts.BattleManager.Instance.RemoveBattleUnit(oldModel, 0f);
                Debug.LogFormat("----------进场动作---------，删除:" + oldModel.MmoName + ",modelid=" + oldModel.Model.ModelMeta.Id);
            }

            BattleClientUnitSnapshot unitSnapshot = new BattleClientUnitSnapshot();
            // The snapshot is filled from the whole behaviour dictionary, the same one that
            // supplied the owner id.
            NetworkDataContract<BattleClientUnitSnapshot>.Deserialize(Dic, unitSnapshot);
            Debug.LogFormat("----------进场动作---------，添加:" + unitSnapshot.Name + ",modelid=" + unitSnapshot.ModelTypeId);
            Components.Battle.Scripts.BattleManager.Instance.AddBattleUnit(unitSnapshot, Components.Battle.Scripts.BattleManager.Instance.GetSeat(unitSnapshot));

            SetBehaviourDone();
        }
        catch (System.Exception e)
        {
            // Only the exception message is logged, without the stack trace.
            Debug.LogFormat("{0}出错:{1}", GetType().Name, e.Message);
            SetBehaviourDone();
        }
    }
}
