/*
 * Debug button handlers: the second clears the guidance target, and the first does nothing.
 */
using DG.Tweening;
using UnityEngine;

public class debuger : MonoBehaviour
{
    public RectTransform Btn;

    public void OnClickButton1()
    {
    }

    public void OnClickButton2()
    {
        RectGuidanceController.Instance.ClearTaget();
    }
}
