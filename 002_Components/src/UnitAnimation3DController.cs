/*
 * Drives a unit's Animator through bool and trigger parameters, and exposes start, play and
 * complete events keyed by an action name. Animator is fetched from the same object in Awake, so
 * no method here can be used before that.
 */
using System;
using UnityEngine;

/// <summary>
/// 单位动画的控制器
/// </summary>
[RequireComponent(typeof(Animator))]
public class UnitAnimation3DController: MonoBehaviour, IUnitAnimationController
{
    public Animator Animator { get; set; }

    public event Action<string> ClipOnStartEventHandler;
    public event Action<string> ClipOnPlayEventHandler;
    public event Action<string> ClipOnCompleteEventHandler;
    void Awake()
    {
        Animator = this.GetComponent<Animator>();
    }

    /// <summary>
    /// Forwards actionName to the start event only when a handler is attached; the next two methods
    /// do the same for play and complete.
    /// </summary>
    private void ActionStart(string actionName)
    {
        if (ClipOnStartEventHandler != null)
            ClipOnStartEventHandler(actionName);
    }

    private void preAction(string actionName)
    {
        if(ClipOnPlayEventHandler!=null)
            ClipOnPlayEventHandler(actionName);
    }

    private void ActionDone(string actionName)
    {
        if(ClipOnCompleteEventHandler!=null)
            ClipOnCompleteEventHandler(actionName);
    }

    /// <summary>
    /// 待机
    /// </summary>
    public void Idel()
    {
        // Clears both held states, then Rebind resets the Animator to its default state.
        Animator.SetBool("death",false);
        Animator.SetBool("run",false);
        Animator.Rebind();
    }
    
    public void Attack()
    {
        Animator.SetTrigger("attack");
    }
    
    /// <summary>
    /// Fires the same "ultimate" trigger as Ultimate does.
    /// </summary>
    public void Magic()
    {
        Animator.SetTrigger("ultimate");
    }
    
    public void Ultimate()
    {
        Animator.SetTrigger("ultimate");
    }

    public void Attacked()
    {
        Animator.SetTrigger("attacked");
    }

    public void Death()
    {
        // death and run are bools that stay set until Idel clears them; the other actions are
        // one-shot triggers.
        Animator.SetBool("death",true);
    }
    
    public void Run()
    {
        Animator.SetBool("run",true);
    }
}
