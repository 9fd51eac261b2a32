/*
 * Base for one client-side battle presentation step, built from a server parameter dictionary
 * keyed by BattleParameterCode. Setup stores the dictionary, reads the behaviour type and, if a
 * duration is given, schedules the end of the step. The effect loaders finish the step through
 * SetBehaviourDone once the spawned prefab triggers. UpdateUnit applies HP, MP, text and buff
 * changes to the acting unit's view model once. The component is its own coroutine: MoveNext keeps
 * it running until the done flag is set, and reaching done also destroys the component.
 */
using Assets.Scripts.视图;
using Components.Battle.Scripts;
using Hope.Common.Code;
using Hope.Common.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public abstract class BattleClientBehaviour : MonoBehaviour, IEnumerator
{
    protected Dictionary<byte, object> Dic;

    protected BattleClientBehaviorTypeCode BehaviorType;

    /// <summary>
    /// 等待动画演示完成
    /// </summary>
    bool isPreActionDone = false;

    public abstract void PreAction();

    /// <summary>
    /// The step as a coroutine: the behaviour itself, which keeps running until one of the end
    /// paths marks the step done. BattleGround starts it after PreAction and waits on it.
    /// </summary>
    public IEnumerator StartAction()
    {
        return this;
    }

    void Awake()
    {
    }

    void Start()
    {
        // Arms a 10-second fallback, so the step ends even if no other path marks it done.
        SetPreActionDone(10f);
    }

    public virtual void Setup(Dictionary<byte, object> dic)
    {
        this.Dic = dic;
        // The type code is boxed as a byte, so it is unboxed to byte before the enum cast.
        if (Dic.TryGetValue((byte)BattleParameterCode.行为类型, out object t))
        {
            this.BehaviorType = (BattleClientBehaviorTypeCode)(byte)t;
        }

        // A duration parameter schedules another end of the step. The first end path to run sets
        // the flag and destroys the component.
        if (TryGetDuration(out float d))
        {
            this.SetPreActionDone(d);
        }
    }

    /// <summary>
    /// 攻击特效
    /// </summary>
    protected void OnAttackEffect()
    {
        // Matches each affected unit to an on-screen seat. Units in the hero's camp map to the
        // friendly side and all others to the enemy side, and the row and order must also match.
        foreach (var item in GetAttackEffectList())
        {
            var screenCamp = BattleScreenCamp.敌方;

            if (item.Key.Camp == BattleManager.HeroCamp)
            {
                screenCamp = BattleScreenCamp.友方;
            }

            var seat = BattlePosition.Instance.Seats.FirstOrDefault(p => p.ScreenCamp == screenCamp &&
                                           p.Row == item.Key.Row && p.Order == item.Key.Order);

            if (seat != null)
            {
                // Runs on BattleManager rather than on this component, so the load keeps going
                // after this component is destroyed. A unit with no matching seat gets no effect.
                BattleManager.Instance.StartCoroutine(LoadEffectToWorld(item.Value.ToString(), seat.OriginalPosition,
                                                                          BattleManager.Instance.CombatUnitContainer));
            }
        }
    }

    private void SetPreActionDone(float second = 0)
    {
        // A positive value waits before marking done. Zero or a negative value marks done and
        // destroys the component at once, and that also stops the coroutines running on it.
        if (second > 0)
        {
            StartCoroutine(DealyAction(second, () =>
            {
                isPreActionDone = true;
                Destroy(this);
            }));
        }
        else
        {
            isPreActionDone = true;
            Destroy(this);
        }
       
    }

    /// <summary>
    /// 指定延迟值。用以玩家动作后显示效果，在这个之后触发下一个演示
    /// </summary>
    /// <param name="s"></param>
    protected void SetBehaviourDone(float s)
    {
        // A delay sent by the server overrides the caller's value s.
        if (TryGetDelay(out float d))
        {
            SetPreActionDone(d);
        }
        else
        {
            SetPreActionDone(s);
        }
    }

    protected void SetBehaviourDone()
    {
        if (TryGetDelay(out float d))
        {
            SetPreActionDone(d);
        }
        else
        {
            SetPreActionDone(0);
        }
    }

    /// <summary> 只执行一次 </summary>
    bool _unitUpdated;

    public void UpdateUnit()
    {
        // Later calls return here, so the same changes are never shown twice.
        if (_unitUpdated)
        {
            return;
        }

        _unitUpdated = true;

        if (!TryGetOwner(out BattleItemViewModel bu))
        {
            return;
        }

        if (GameUtils.TryReadDic(Dic, (byte)BattleParameterCode.行为代码, out BattleShowTypeCode bt))
        {
            // Idle and normal-attack codes show no text. Any other show code is shown in yellow by
            // its enum name.
            if (bt != BattleShowTypeCode.空闲 && bt != BattleShowTypeCode.普通攻击)
            {
                bu.SayBodyMessage(bt.ToString(), Color.yellow);
            }
        }

        if (TryParse(Dic, BattleParameterCode.HP, out int hp))
        {
            // Example: a unit at 100 HP that receives 80 gets -20, shown as a red header message.
            // A unit going from 0 to 30 shows +30 in green, and since it was at or below 0 it is
            // switched back to idle.
            int deltaHp = hp - bu.Hp;
            int prehp = bu.Hp;
            int curhp = hp;

            if (deltaHp != 0)
            {
                bu.Hp = hp;
                if (deltaHp > 0)
                {
                    bu.SayBodyMessage("+" + deltaHp, Color.green);
                }
                else
                {
                    bu.SayHeaderMessage(deltaHp.ToString(), Color.red);
                }
            }
            if (prehp <= 0 && curhp > 0)
            {
                bu.SwitchIdle();
            }
        }

        if (TryParse(Dic, BattleParameterCode.MP, out int mp))
        {
            bu.Mp = mp;
        }

        if (TryParse(Dic, BattleParameterCode.文字, out string message))
        {
            bu.SayUserMessage(message, Color.white);
        }

        if (TryParse(Dic, BattleParameterCode.BUFF变化, out Dictionary<byte, byte> buff1))
        {
            bu.Buffs = buff1;
        }
    }

    private bool TryParse<T>(Dictionary<byte, object> dic, BattleParameterCode key, out T target)
    {
        if (dic.TryGetValue((byte)key, out object t))
        {
            // A direct cast: the boxed value must be exactly T, or the cast throws
            // InvalidCastException.
            target = (T)t;
            return true;
        }

        target = default(T);
        return false;
    }

    protected IEnumerator DealyAction(float second, Action action)
    {
        yield return new WaitForSeconds(second);
        action?.Invoke();
    }

    /// <summary>
    /// 如果没有owner，返回false
    /// </summary>
    /// <param name="bu"></param>
    /// <returns></returns>
    protected bool TryGetOwner(out BattleItemViewModel bu)
    {

        bu = null;
        if (!Dic.TryGetValue((byte)BattleParameterCode.战斗编号, out object t))
        {
            return false;
        }

        // The id counts only if it is valid and matches a unit in BattleManager's current list.
        var id = (BattleUnitId)t;
        if (!id.IsValid())
        {
            return false;
        }

        bu = BattleManager.Instance.BattleItemViewModelList.FirstOrDefault(p => p.BattleUnitId == id);
        if (bu == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 效果发起者集合：
    /// [18]:受术者们的战斗编号集合
    /// [19]：效果名称代码集合
    /// </summary>
    /// <returns>
    /// The attack effect list.
    /// </returns>
    protected Dictionary<BattleUnitId, EffectTypeId> GetAttackEffectList()
    {
        var dic = new Dictionary<BattleUnitId, EffectTypeId>();

        GameUtils.TryReadDic(Dic, (byte)BattleParameterCode.被效果的战斗编号, out IList attackedList);
        GameUtils.TryReadDic(Dic, (byte)BattleParameterCode.效果代码, out IList effectList);

        if (attackedList != null)
        {
            if (attackedList.Count > 0)
            {
                // Ids and effect codes are paired by index, so the effect list needs an entry for
                // each id. A repeated id makes Add throw.
                for (int i = 0; i < attackedList.Count; i++)
                {
                    var followT = (BattleUnitId)attackedList[i];
                    var followEffect = (EffectTypeId)effectList[i];
                    dic.Add(followT, followEffect);
                }
            }
        }
        return dic;
    }

    protected bool TryGetTarget(out BattleItemViewModel bu)
    {
        bu = null;
        if (!Dic.TryGetValue((byte)BattleParameterCode.目标战斗编号, out object t))
        {
            return false;
        }

        var id = (BattleUnitId)t;
        if (!id.IsValid())
        {
            return false;
        }

        bu = BattleManager.Instance.BattleItemViewModelList.FirstOrDefault(p => p.BattleUnitId == id);
        if (bu == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 如果缓存里存在delay参数，执行此方法
    /// </summary>
    /// <param name="delay"></param>
    /// <returns></returns>
    private bool TryGetDelay(out float delay)
    {
        delay = 0f;
        if (!Dic.TryGetValue((byte)BattleParameterCode.延迟, out object t))
        {
            return false;
        }

        // Stored as a byte in tenths of a second. 15 gives 1.5 seconds, so delays range from 0 to
        // 25.5 seconds.
        delay = (byte)t / 10.0f;
        return true;
    }

    /// <summary>
    /// 在进行下一个行为之前，等待一定时间
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private bool TryGetDuration(out float s)
    {
        s = 0f;
        if (!Dic.TryGetValue((byte)BattleParameterCode.持续时长, out object t))
        {
            return false;
        }

        // Uses the same tenths encoding as the delay, so 25 gives 2.5 seconds.
        s = (byte)t / 10.0f;
        return true;
    }

    protected bool TryGetEffectId(out byte id)
    {
        id = 0;
        if (!Dic.TryGetValue((byte)BattleParameterCode.特效代码, out object t))
        {
            return false;
        }

        id = (byte)t;
        return true;
    }

    protected IEnumerator LoadEffect(string addressname, Vector3 targetPosition,
                             Transform container)
    {
        // Effects play when the settings view model is absent or has effects enabled. Otherwise
        // the step waits 1.5 seconds and then finishes.
        if (BaseViewModel<视图_系统设置>.Instance == null || BaseViewModel<视图_系统设置>.Instance.EnableEffect)
        {
            Vector3 position = targetPosition;

            AsyncOperationHandle<GameObject> asyncHandler = Addressables.InstantiateAsync("技能特效/" + addressname + ".prefab"
                      , position
                      , Quaternion.identity
                      , container, true);

            yield return asyncHandler;

            // On a failed load this path never marks the step done. The other end paths, such as
            // the 10-second fallback, still apply.
            if (asyncHandler.Status != AsyncOperationStatus.Succeeded)
            {
                yield break;
            }

            var go = asyncHandler.Result;
            var script = go.GetComponent<BattleSpell>();
            var original = go.transform.rotation;
            // The BattleSpell's Rotation is an Euler offset applied on top of the instantiated
            // rotation.
            go.transform.rotation = original * Quaternion.Euler(script.Rotation);

            // The step finishes when the spawned effect fires its trigger, still honoring any
            // server delay through SetBehaviourDone.
            script.OnTrigger(() =>
            {
                SetBehaviourDone();
            });
        }
        else
        {
            yield return new WaitForSeconds(1.5f);
            SetBehaviourDone();
        }
    }

    protected IEnumerator LoadEffectToWorld(string addressname, Vector3 targetPosition,
                         Transform container)
    {
        AsyncOperationHandle<GameObject> asyncHandler = Addressables.InstantiateAsync("技能特效/" + addressname + ".prefab"
                  , targetPosition
                  , Quaternion.identity
                  , container, true);

        yield return asyncHandler;

        if (asyncHandler.Status != AsyncOperationStatus.Succeeded)
        {
            yield break;
        }

        var go = asyncHandler.Result;
        var script = go.GetComponent<BattleSpell>();

        script.OnTrigger(() =>
        {
            SetBehaviourDone();
        });
    }

    #region Coroutine
    public void Reset()
    {
    }

    // 迭代器的接口
    public object Current { get { return null; } }

    public bool MoveNext()
    {
        // 如果当前动画完成，结束迭代
        return !isPreActionDone;
    }
    #endregion
}
