using UnityEngine;
using Hope.Common.Code;

/// <summary>
/// 用于主角脚本
/// </summary>
public class FooterTrigger : MonoBehaviour
{
    /// <summary>
    /// Despite its name, this flag gates both the 2D and the 3D trigger handling.
    /// </summary>
    public bool CanTriggerEnter2D;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.LogFormat("OnTriggerEnter2D A");

        if (CanTriggerEnter2D)
        {
            Debug.LogFormat("OnTriggerEnter2D B");
            var teleporter = collision.GetComponent<MmoTeleporter>();
            // The IsTeleporting check keeps a second request from going out while one is in
            // progress.
            if (teleporter != null && !HeroManager.IsTeleporting)
            {
                NetworkFactory.SendOperation(OperationCode.Team_SceneProcess, teleporter.TeleportId);
            }
        }
    }
    /// <summary>
    /// Same logic as the 2D handler, for 3D colliders.
    /// </summary>
    private void OnTriggerEnter(Collider collision)
    {
        Debug.LogFormat("OnTriggerEnter A");

        if (CanTriggerEnter2D)
        {
            Debug.LogFormat("OnTriggerEnter B");
            var teleporter = collision.GetComponent<MmoTeleporter>();
            if (teleporter != null && !HeroManager.IsTeleporting)
            {
                NetworkFactory.SendOperation(OperationCode.Team_SceneProcess, teleporter.TeleportId);
            }
        }
    }
}
