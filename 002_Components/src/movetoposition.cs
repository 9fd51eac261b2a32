/*
 * Copies target's world position onto this object every frame, so it follows target exactly with
 * no offset or smoothing.
 */
using UnityEngine;

public class movetoposition : MonoBehaviour
{
    public GameObject target;

    void Start()
    {
        GameLog.Info("target position is " + target.transform.position);
    }


    void Update()
    {
        this.gameObject.transform.position = target.transform.position;
    }
}
