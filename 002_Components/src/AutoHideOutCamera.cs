/*
 * Logs when this object's renderer becomes visible or invisible to any camera, which Unity reports
 * only for objects with a Renderer.
 */
using UnityEngine;
using UnityEngine.Animations;

public class AutoHideOutCamera:MonoBehaviour
{
    public void OnBecameVisible()
    {
        Debug.LogFormat("---我来了" + gameObject.name);
    }
    
    public void OnBecameInvisible()
    {
        Debug.LogFormat("---我走了");
    }
}
