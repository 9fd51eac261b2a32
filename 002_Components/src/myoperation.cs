/*
 * Empty MonoBehaviour whose Start and Update do nothing when attached.
 */
using Hope.Common.Code;
using Hope.Common;
using UnityEngine;

public class myoperation : MonoBehaviour {
    void Start() {
    }

    void Update() {

    }
}
