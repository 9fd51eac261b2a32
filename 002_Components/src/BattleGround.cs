/*
 * Replays a recorded battle. Play resets each unit view model's pose and facing, then starts
 * StartPlay. StartPlay walks the records in order, adds a behavior component chosen by each
 * record's action type, and waits for that behavior's coroutine to end before moving to the next
 * record. After the last record it calls BattleManager.Instance.OnVideoDone. Play is static and
 * runs through Instance, so a BattleGround must have gone through Awake first.
 */
using Assets.Scripts.客户端;
using Assets.Scripts.视图;
using Components.Battle.Scripts;
using DG.Tweening;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 现场指挥,负责布置战场和播放战斗
/// </summary>
public class BattleGround : MonoBehaviour
{
    public GameObject Effect7;
    public GameObject Effect21;
    public GameObject Effect22;

    /// <summary>
    /// Set in Awake to the most recently awakened BattleGround; the static Play relies on it.
    /// </summary>
    public static BattleGround Instance;
    private void Awake()
    {
        Instance = this;
    }


    /// <summary>
    /// 恢复战斗背景板(上场队伍)，并且开始播放录像
    /// </summary>
    public static void Play(ObservableList<BattleItemViewModel> units, List<Dictionary<byte, object>> records,bool readOnlyVideo)
    {
        // Stopping this object's coroutines first keeps a second Play call from running two
        // StartPlay loops over the same units.
        Instance.StopAllCoroutines();
        //第1步，恢复所有人(上场人员)的状态和位置，由背景板复位
        //--------------------------------

        foreach (var vm in units)
        {

            // Only units with Hp above 0 switch to idle, but every unit still has its position
            // reset.
            if (vm.Hp>0)
            {
                vm.SwitchIdle();
            }
            

            var orgPosition = vm.LocalOriginalPosition;
            vm.LocalPosition = orgPosition;
            if (vm.Binder != null)
            {
                // Zeroing the model's local position undoes offsets that earlier actions left
                // relative to its box.
                vm.Binder.ModelBox.Model.transform.localPosition = Vector3.zero;
                
             

                //根据阵营设置怪物或者员工面向
                if (vm.BattleUnitId.Camp == BattleManager.HeroCamp)
                {
                    vm.Binder.ModelBox.Model.SetAngle(BattleManager.Instance.rightAngle+vm.Meta.RotationFix,true);
                }
                else
                {
                    vm.Binder.ModelBox.Model.SetAngle(BattleManager.Instance.leftAngle+vm.Meta.RotationFix,true);
                }
                
                
            }
        }
        //第2步，按照录像动作播放,由帧片段执行器播放

        Instance.StartCoroutine(Instance.StartPlay(units,records,readOnlyVideo));
    

        
    }

    /// <summary>
    /// 开始执行录像动作
    /// </summary>
    IEnumerator StartPlay(ObservableList<BattleItemViewModel> units, List<Dictionary<byte, object>> records, bool readonlyVideo)
    {
        
        var myId = Hope.Common.Model.BattleUnitId.Nil;

        for (int i = 0; i < records.Count; i++)
        {
            var record = records[i];


            var actionType = BattleClientBehaviorTypeCode.静态行为;
            // A record without an ActionType entry plays as 静态行为; the value is unboxed as byte, so
            // any other boxed type throws InvalidCastException.
            if (record.TryGetValue((byte)BattleChildCode.ActionType, out var v))
            {
                actionType = (BattleClientBehaviorTypeCode)(byte)v;
            }

            BattleClientBehaviour behavior = null;

            // 出场表演 and 死亡 leave behavior null, so their records are skipped; 远程群攻击 reuses 群体特效行为,
            // and unknown codes fall back to 静态行为.
            switch (actionType)
            {
                case BattleClientBehaviorTypeCode.近战攻击:
                    // AddComponent attaches a new component to this GameObject for every record
                    // played.
                    behavior = gameObject.AddComponent<近战攻击行为>();
                    break;
                case BattleClientBehaviorTypeCode.静态行为:
                    behavior = gameObject.AddComponent<静态行为>();
                    break;
                case BattleClientBehaviorTypeCode.远程攻击:
                    behavior = gameObject.AddComponent<远程攻击行为>();
                    break;
                case BattleClientBehaviorTypeCode.被攻击:
                    behavior = gameObject.AddComponent<被攻击行为>();
                    break;
                case BattleClientBehaviorTypeCode.出场表演:
                    break;
                case BattleClientBehaviorTypeCode.离场:
                    behavior = gameObject.AddComponent<离场行为>();
                    break;
                case BattleClientBehaviorTypeCode.死亡:
                    break;
                case BattleClientBehaviorTypeCode.进场:
                    behavior = gameObject.AddComponent<进场行为>();
                    break;
                case BattleClientBehaviorTypeCode.复位:
                    behavior = gameObject.AddComponent<复位行为>();
                    break;
                case BattleClientBehaviorTypeCode.群体特效:
                    behavior = gameObject.AddComponent<群体特效行为>();
                    break;
                case BattleClientBehaviorTypeCode.远程群攻击:
                    behavior = gameObject.AddComponent<群体特效行为>();
                    break;
                case BattleClientBehaviorTypeCode.力劈华山:
                    behavior = gameObject.AddComponent<力劈华山行为>();
                    break;
                default:
                    behavior = gameObject.AddComponent<静态行为>();
                    break;
            }

            if (behavior != null)
            {
                // Setup feeds in the record before PreAction and StartAction run; yielding on the
                // behavior's coroutine suspends this loop until that action finishes, so records
                // play strictly one after another.
                behavior.Setup(record);

                behavior.PreAction();
                yield return behavior.StartCoroutine(behavior.StartAction());
            }



        }


        // Reached only after every record has played without StopAllCoroutines ending this loop.
        BattleManager.Instance.OnVideoDone();


    }

    public static void StopAll()
    {

    }
}
