/*
 * Plays attack, damage, idle, walk and death clips through Animancer, like CharacterModel but
 * without sound, meta data or a walking flag. Attack returns to idle, and damage returns to idle
 * or plays death, each through the state's end event.
 */
using UnityEngine;
using Animancer;
using Doozy.Engine.UI;
using Doozy.Engine.UI.Settings;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(AnimancerComponent))]
public class CharacterModelPart : MonoBehaviour
{
    [HideInInspector] protected AnimancerComponent _Animancer;
    public ClipState.Transition _Attack; // 攻击动作
    public ClipState.Transition _Damage; // 受击
    public ClipState.Transition _Idle; // 站立
    public ClipState.Transition _Walk; // 走
    public ClipState.Transition _Die; // 死亡

    protected void Awake()
    {
        if (_Animancer == null)
            _Animancer = GetComponent<AnimancerComponent>();

        // RequireComponent adds an AnimancerComponent, so GetComponent finds one here.
        _Animancer.ActionOnDisable = AnimancerComponent.DisableAction.Reset; // 禁用的时候
    }

    public AnimancerState PlayAttack()
    {
        var anim = _Animancer.Play(_Attack);
        anim.Time = 0;
        // OnEnd is cleared before the new callback is added, so callbacks from earlier plays do
        // not pile up.
        anim.Events.OnEnd = null;
        anim.Events.OnEnd += () =>
        {
            SwitchIdle();
        };
        return anim;
    }

    public AnimancerState PlayerDamage(bool die)
    {
        var anim = _Animancer.Play(_Damage);
        anim.Time = 0;
        anim.Events.OnEnd = null;
        // The die flag is fixed when the damage clip starts and decides death or idle at its end.
        anim.Events.OnEnd += () =>
        {
            if (die)
            {
                SwitchDie();
                return;
            }

            SwitchIdle();
        };
        return anim;
    }

    public void SwitchIdle()
    {
        if (_Idle != null)
        {
            var time = AnimancerPlayable.GetFadeOutDuration(0.25f);
            _Animancer.Play(_Idle, time);
        }
    }

    public AnimancerState SwitchDie()
    {
        if (_Die != null)
        {
            var time = AnimancerPlayable.GetFadeOutDuration(0.25f);
            return _Animancer.Play(_Die, time);
        }

        // Null when no death clip is assigned.
        return null;
    }

    public void SwitchWalk()
    {
        _Animancer.Play(_Walk);
    }
}
