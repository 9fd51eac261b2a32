/*
 * Plain data component holding a teleport id plus from and target names.
 */
using UnityEngine;

public class MmoTeleporter :MonoBehaviour
{
    public int TeleportId;

    public string FromName;

    public string TargetName;
}
