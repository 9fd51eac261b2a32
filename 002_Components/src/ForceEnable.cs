/*
 * Calls SetActive(true) on its own GameObject when Awake runs.
 */
using UnityEngine;

public class ForceEnable : MonoBehaviour
{
    private void Awake()
    {
        this.gameObject.SetActive(true);
    }
}
