/*
 * Per-map data: name, size, camera distance and a camera tilt limited to 25 to 90 degrees in the
 * Inspector.
 */
using System;
using UnityEngine;

public class ClientMapInfo : MonoBehaviour
{
    public string MapName;
    public Vector2 MapSize;
    public float CameraDistance = 60;
    [Range(25, 90)] public float CameraAngle = 45;
}
