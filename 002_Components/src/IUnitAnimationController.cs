using System;
using UnityEngine;

/// <summary>
/// 单位动画控制器: what a unit's animation driver offers, the events its clips raise and the
/// actions it plays. UnitAnimation3DController implements it.
/// </summary>
public interface IUnitAnimationController
{
    Animator Animator { get; set; }

    event Action<string> ClipOnStartEventHandler;
    event Action<string> ClipOnPlayEventHandler;
    event Action<string> ClipOnCompleteEventHandler;

    void Idel();
    void Attack();
    void Magic();
    void Ultimate();
    void Attacked();
    void Death();
    void Run();
}
