/*
 * Destroys its own GameObject Duration seconds after Start, so a spawned effect removes itself
 * without outside calls.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class BattleMagic : MonoBehaviour {

    public float Duration = 0.5f;

    private void Start()
    {
        StartCoroutine(AutoDestroy());
    }


    private IEnumerator AutoDestroy()
    {
        yield return new WaitForSeconds(Duration);
        Destroy(gameObject);
    }

}
