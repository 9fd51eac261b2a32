/*
 * Lets a caller destroy the GameObject that carries this component, children included.
 */
using UnityEngine;

public class LoadScreenRemover : MonoBehaviour
{
    public string sceneName;

    public void RemoveLoadScreen()
    {
        Destroy(this.gameObject);
    }
}
