/*
 * Timed spell effect. Start schedules a trigger after TriggerTime that invokes the callback set
 * through OnTrigger. Unless EffectType is 增益状态 or 减益状态, it also schedules destruction after
 * LifeTime. The _triggered and _lifeEnd flags let each coroutine see whether the other has already
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Doozy.Engine.UI;
using UnityEngine;

public class BattleSpell : MonoBehaviour {

    public float LifeTime = 1.5f;

    public float TriggerTime = 1.3f;

    public byte EffectTypeCode; 
    
    public BattleSpellType EffectType; 
    public EffectPartType EffectPart;
    public string EffectName;
    public Vector3 Rotation;
    public Vector3 PositionOffset;

    protected Action triggerEvent;

    private bool _triggered;
    private bool _lifeEnd;

    private void Start()
    {
        // Spells of the two status types are not auto-destroyed here and stay alive after their
        // trigger fires.
        if (EffectType != BattleSpellType.增益状态 && EffectType != BattleSpellType.减益状态)
        {
            StartCoroutine(AutoDestroy());
        }
        StartCoroutine(AutoTrigger());
    }


    private IEnumerator AutoDestroy()
    {
        yield return new WaitForSeconds(LifeTime);
        Destroy(gameObject);
        _lifeEnd = true;
        if (_triggered)
        {
            Destroy(gameObject);
        }
    }


    private IEnumerator AutoTrigger()
    {
        // With the defaults (1.3 s trigger, 1.5 s lifetime), the trigger fires 0.2 s before
        // AutoDestroy, while the object still exists.
        yield return new WaitForSeconds(TriggerTime);
        _triggered = true;
        // The null-conditional call lets a spell with no callback trigger without error.
        triggerEvent?.Invoke();

        if (_lifeEnd)
        {
            Destroy(gameObject);
        }

        Debug.LogFormat("spell end");
    }


    public void OnTrigger(Action action)
    {
        // Only one callback is kept, so a later call replaces the earlier one. It must be set
        // before TriggerTime elapses to be invoked.
        triggerEvent = action;
    }


    [Serializable]
    public class BattleBuff
    {
        public int Id;
        public string Name;
        public BattleSpell BattleSpell;
    }


    public enum EffectPartType
    {
        Footer,
        Body,
        Header
    }


    public enum BattleSpellType
    {
        群体伤害,

        群体增益,

        单体伤害,

        单体增益,

        增益状态,

        减益状态
    }
}
