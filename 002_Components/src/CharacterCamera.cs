/*
 * Holds follow settings for the player's orthographic camera and exposes itself through a static
 * instance. SetCameraValue changes Distance and Angle only for positive arguments. The two
 * boundary methods derive vertical limits from a height, a tilt in degrees and the camera's
 * orthographic size.
 */
using System;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

/// <summary>
/// 玩家主视图的相机跟随
/// </summary>
public class CharacterCamera : MonoBehaviour
{
    public static CharacterCamera Instance;
    private ProCamera2DNumericBoundaries Boundaries;
    private Camera _Camera;
    public float Distance;
    [Range(25, 90)] public float Angle;
    private float tmpDistance;
    private float tmpAngle;
    public float yOffset = 10f;

    private void Awake()
    {
        Instance = this;
        Boundaries = GetComponent<ProCamera2DNumericBoundaries>();
        _Camera = GetComponent<Camera>();
    }

    /// <summary>
    /// 用来动态修改参数
    /// </summary>
    public void SetCameraValue(float distance = 0, float angle = 0)
    {
        Debug.LogFormat("...SetCameraValue {0},{1},{2}", Distance, Angle, _Camera.orthographicSize);
        // Zero or negative arguments, including the defaults, leave the current value unchanged.
        if (distance > 0)
            Distance = distance;

        if (angle > 0)
            Angle = angle;
    }

    private float GetBottomBoundary(float height, float angle)
    {
        // 通过底部切线，计算y轴中心点
        var by = height / Math.Tan(angle * (Math.PI / 180));

        // Example: height 10 at 45 degrees gives by = 10/tan45 = 10; orthographicSize 5 gives
        // y_bottom = 5/sin45 ≈ 7.07, so the result is -(10 - 7.07 + 5) ≈ -7.93.
        var y_bottom = _Camera.orthographicSize / Math.Sin(angle * (Math.PI / 180));

        var value = -(float)(by - y_bottom + _Camera.orthographicSize);
        Debug.LogFormat("GetBottomBoundary a={0},b={1},c={2}", by, y_bottom, value);
        return value;
    }

    private float GetTopBoundary(float height, float angle, float depth)
    {
        var by2 = height / Math.Tan(angle * (Math.PI / 180));
        var y_bottom = _Camera.orthographicSize / Math.Sin(angle * (Math.PI / 180));
        var orth = _Camera.orthographicSize;
        var value = (float)(by2 + y_bottom - orth);

        // With the same inputs, value = 10 + 7.07 - 5 ≈ 12.07, and the method returns depth minus
        // that.
        return depth - value;
    }
}
