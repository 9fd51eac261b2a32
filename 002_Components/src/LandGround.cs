/*
 * Has empty Start and Update methods and does nothing at runtime.
 */
using UnityEngine;

public class LandGround : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
