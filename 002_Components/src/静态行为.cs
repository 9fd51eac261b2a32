/*
 * Refreshes the unit through UpdateUnit and completes at once, with no animation or wait.
 */
using Hope.Common.Code;
using UnityEngine;
using Hope.Common.Meta.Model;
using Animancer;
using Hope.Common.Meta;
using DG.Tweening;

public class 静态行为 : BattleClientBehaviour
{
    public override void PreAction()
    {
        UpdateUnit();
        SetBehaviourDone();
    }
}
