/*
 * Converts between the game's Vector and Unity's Vector3 on the ground plane: X maps to x and Y to
 * z, with y set to 0 going one way and dropped coming back.
 */
using Hope.Common.Model;
using UnityEngine;
/// <summary>
/// 扩展方法，用于转换单位 
/// </summary>
public static class VectorConverter
{
    public static Vector3 VectorToVector2(this Vector v)
    {
        return new Vector3(v.X,0,v.Y);
    }

    public static Vector Vector2ToVector(this Vector3 v)
    {
        return new Vector(v.x,v.z);
    }
}
