/*
 * Shared static helpers: a typed lookup over byte-keyed object dictionaries, and a world-to-screen
 * conversion divided by a canvas's scale.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 公共函数
/// </summary>
public static class Utility
{
    /// <summary>
    /// 尝试解析
    /// </summary>
    /// <param name="dic"></param>
    /// <param name="key"></param>
    /// <param name="target"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static bool TryParse<T>(this Dictionary<byte, object> dic, byte key, out T target)
    {
        if (dic.TryGetValue(key, out var obj))
        {
            // The cast throws InvalidCastException, rather than returning false, when the stored
            // value is not a T; a stored null gives null for reference types.
            target = (T)obj;
            return true;
        }

        target = default;
        return false;
    }

    public static Vector3 WorldPositionToUiPosition(Camera camera, RectTransform canvasRectTransform, Transform transform)
    {
        var pos = camera.WorldToScreenPoint(transform.position);
        // Divides screen pixels by the canvas scale on each axis, including depth on z; screen x
        // 800 at scale 0.5 gives 1600.
        pos.x /= canvasRectTransform.localScale.x;
        pos.y /= canvasRectTransform.localScale.y;
        pos.z /= canvasRectTransform.localScale.z;
        return pos;
    }
}
