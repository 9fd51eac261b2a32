/*
 * Caches three cameras in static fields when Awake runs, so other scripts can reach them without a
 * scene lookup.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class CameraManager : MonoBehaviour
{
    public static Camera MainCamera; // 主城相机
    public static Camera BattleCamera; // 战斗相机
    public static Camera UiCamera; // ngui ui相机

    private void Awake()
    {
        MainCamera = Camera.main;
        // Main and battle both point at Camera.main; the UI camera is found by the "UI Camera"
        // tag, and GetComponent fails with a null reference if no object has that tag.
        BattleCamera = Camera.main;
        UiCamera = GameObject.FindGameObjectWithTag("UI Camera").GetComponent<Camera>();
    }
}
