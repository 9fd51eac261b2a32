/*
 * Destroys its own game object _销毁延时 seconds after Start, which is 2 seconds by default, using a
 * coroutine.
 */
using System.Collections;
using UnityEngine;

public class MagicEffect : MonoBehaviour
{
    public float _触发伤害延时 = 1.5f;
    public float _销毁延时 = 2f;

    void Start()
    {
        StartCoroutine(AutoDestroy());
    }

    IEnumerator AutoDestroy()
    {
        yield return new WaitForSeconds(_销毁延时);
        Destroy(gameObject);
    }
}
