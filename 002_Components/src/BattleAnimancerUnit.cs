/*
 * Drives one battle unit's idle, attack and hit animations with Animancer, and doubles as a
 * coroutine that a caller can yield on. Attack rebuilds the attack clip's events for the given
 * target. The first event spawns a hit effect at the target, starts a one-second countdown and
 * makes the target play its hit clip, which returns to idle when it ends. The attack's end
 * callback fades the attacker back to idle. MoveNext keeps the coroutine running until both the
 * attack animation and the countdown are over.
 */
using Animancer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class BattleAnimancerUnit : MonoBehaviour, IEnumerator
{
    [SerializeField]
    AnimancerComponent _Animancer = null;
    [SerializeField]
    protected ClipState.Transition _Idle;

    [SerializeField]
    protected ClipState.Transition _Attack;
    [SerializeField]
    protected ClipState.Transition _Attacked;

    /// <summary>
    /// Normalized time of the hit event. It is 0.38 unless the attack transition already has
    /// events, in which case it is the first event's time.
    /// </summary>
    float firstEventNormalizedTime = 0.38f;
    bool _IsActive = false;
    bool _IsMagicActive = false;
    public void Awake()
    {
        if (_Animancer == null)
        {
            _Animancer = GetComponent<AnimancerComponent>();
        }


        // Without an idle clip the unit stops here, so neither the end callback nor the
        // first-event time is set.
        if (_Idle.Clip == null)
        {
            return;
        }

        _Animancer.Play(_Idle);
        _Attack.Events.Sequence.OnEnd = OnEnd;
        // 攻击之前设置事件序列

        Debug.LogFormat("the end time is " + _Attack.MaximumDuration);
        // 如果事件列表中有事件，则获取第一个事件的相对时间点
        if (_Attack.Events.Sequence.Count >= 1)
        {
            firstEventNormalizedTime = _Attack.Events.Sequence[0].normalizedTime;
        }


    }

    /// <summary>
    /// 攻击到达的回调
    /// </summary>
    void OnHitBall1(BattleAnimancerUnit target)
    {
        string currentTime = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss:ffff");
        Debug.LogFormat("on hit ball 1 : {0}", currentTime);

        var asyncHandler = Addressables.LoadAssetAsync<GameObject>("特效/Pillar Blast/ArcanePillarBlast.prefab");
        asyncHandler.Completed += (AsyncOperationHandle<GameObject> obj) =>
        {
            GameLog.Info("effect rotation is {0}", obj.Result.transform.rotation);
            var asset = obj.Result;
            var go = Instantiate(asset, target.gameObject.transform.position,
                        asset.transform.rotation);
        };
        StartCoroutine(CountDown());
        target.Attacked();
    }

    /// <summary>
    /// 攻击到达的回调
    /// </summary>
    void OnHitBall2()
    {
        string currentTime = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss:ffff");
        Debug.LogFormat("on hit ball 2 : {0}", currentTime);
    }

    public BattleAnimancerUnit Attack(BattleAnimancerUnit target)
    {

        _IsActive = true;
        _IsMagicActive = true;
        string currentTime = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss:ffff");
        Debug.LogFormat("attack start at: {0}", currentTime);


        // Places the second event 1.5 seconds into the clip, as a fraction of its length. A
        // 3-second clip gives 0.5. A clip shorter than 1.5 seconds gives more than 1, which falls
        // back to 0.8.
        float time = 1.5f / _Attack.MaximumDuration;
        if (time > 1f || time < 0f)
        {
            time = 0.8f;
        }

        Debug.LogFormat("attck change the first time to {0}", firstEventNormalizedTime);
        Debug.LogFormat("attck change the second time to {0}", time);

        // Clearing first drops the previous call's events, whose closure still holds the old
        // target.
        _Attack.Events.Sequence.RemoveAll();
        // 设置动作事件
        _Attack.Events.Sequence.Add(new AnimancerEvent(firstEventNormalizedTime, () =>
        {
            OnHitBall1(target);
        }));

        _Attack.Events.Sequence.Add(new AnimancerEvent(time, OnHitBall2));

        // 播放动画剪辑
        _Animancer.Play(_Attack).Time = 0;

        // Returning this lets the caller yield on the unit until MoveNext reports it is done.
        return this;
    }

    public void Attacked()
    {
        // 更改动画状态为受击状态
        var TestIdle = _Animancer.Play(_Attacked);

        // Binds the end callback on each hit, so the unit goes back to idle once the hit clip
        // ends.
        TestIdle.Events.OnEnd = OnAttackedEnd;
    }

    public void OnAttackedEnd()
    {
        float fadeDuration = AnimancerPlayable.GetFadeOutDuration(0.25f);
        Debug.LogFormat("fade duration is {0}", fadeDuration);
        _Animancer.Play(_Idle);
    }
    /// <summary>
    /// 攻击 动作执行完成以后返回到待机状态
    /// 待机状态的动画马上要播放受击的状态
    /// </summary>
    void OnEnd()
    {
        _IsActive = false;
        float fadeDuration = AnimancerPlayable.GetFadeOutDuration(0.25f);
        string currentTime = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss:ffff");
        Debug.LogFormat("attack end at: {0},{1}", currentTime, fadeDuration);
        _Animancer.Play(_Idle, fadeDuration, FadeMode.FromStart);
    }


    // 倒计时阻止切换下一个动画
    IEnumerator CountDown()
    {
        yield return new WaitForSeconds(1);
        _IsMagicActive = false;
    }

    #region Coroutine
    public object Current
    {
        get { return null; }
    }

    public bool MoveNext()
    {
        // 如果当前动画完成，结束迭代
        if (_IsActive == false && _IsMagicActive == false)
        {
            return false;
        }
        return true;
    }

    public void Reset() { }
    #endregion
}
