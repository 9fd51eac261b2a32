/*
 * Test harness that plays a two-unit attack exchange: CampA attacks CampB, then CampB attacks
 * CampA. The coroutine yields whatever Attack returns before moving to the next unit.
 */
using System.Collections;
using System.Collections.Generic;

using Hope.Common.Meta.Model;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class ModelTest : MonoBehaviour
{
    public BattleAnimancerUnit CampA;
    public BattleAnimancerUnit CampB;

    public Transform BladeContainer;

    private List<BattleAnimancerUnit> _animationList = new List<BattleAnimancerUnit>();

    public void PlaySequence()
    {
        // Stopping running coroutines first makes a repeated call restart the sequence rather than
        // run two at once.
        StopAllCoroutines();
        _animationList.Clear();
        _animationList.Add(CampA);
        _animationList.Add(CampB);
        StartCoroutine(CoroutineAnimationSequence());
    }

    private IEnumerator CoroutineAnimationSequence()
    {
        // The order of the list decides who strikes first, and each unit targets the other camp.
        foreach (var animation in _animationList)
        {
            if (animation == CampA)
            {
                yield return animation.Attack(CampB);
            }
            else
            {
                yield return animation.Attack(CampA);
            }
        }
    }

    public void TestPlay()
    {
    }
}
