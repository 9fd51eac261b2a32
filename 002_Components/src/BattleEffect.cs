using UnityEngine;
using System.Collections;

/// <summary>
/// Throwaway effect that destroys its own GameObject DestroyTime seconds after Start.
/// </summary>
public class BattleEffect : MonoBehaviour
{
    /// <summary>
    /// 触发伤害的时间
    /// </summary>
    public float TrigerTime = 0.1f;
    /// <summary>
    /// 多少秒后删除自己
    /// </summary>
    public float DestroyTime = 2;
    // Start is called before the first frame update
    void Start()
    {
       
        // The timer starts in Start, so a disabled object does not begin counting until it is
        // enabled.
        StartCoroutine(DestorySelf());
    }

    private IEnumerator DestorySelf()
    {
        yield return new WaitForSeconds(DestroyTime);
        Destroy(gameObject);
    }
}
