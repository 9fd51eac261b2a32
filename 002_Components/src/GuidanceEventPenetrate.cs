/*
 * Lets clicks through a highlighted area. Points inside the target rect are rejected by this
 * graphic and reach what lies beneath it, while all other points are blocked. With no target set,
 * everything is blocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuidanceEventPenetrate : MonoBehaviour, ICanvasRaycastFilter
{
    private RectTransform mTagrget;

    public void SetTarget(RectTransform target)
    {
        mTagrget = target;
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        if (mTagrget == null)
        {
            return true;
        }
        // 如果返回 true 表示接受射线检测

        // 我们希望检测射线未打击到镂空的点，返回true
        return !RectTransformUtility.RectangleContainsScreenPoint(mTagrget, sp, eventCamera);
    }
}
