/*
 * Holds a ScrollRect set in the Inspector; UpdateStatus has no statements, so calling it changes
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewHideOnZero : MonoBehaviour
{
    public ScrollRect scrollRect;
    public void UpdateStatus()
    {
    }
}
