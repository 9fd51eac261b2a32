/*
 * Spins the object by adding x, y and z degrees to its local Euler angles about every 0.0167
 * seconds while enabled.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float x;
    public float y;
    public float z;

    #region UnityAPI
    void OnEnable() => InvokeRepeating("Rotate", 0f, 0.0167f);
    void OnDisable() => CancelInvoke();
    void Rotate() => transform.localEulerAngles += new Vector3(x, y, z);
    #endregion
}
