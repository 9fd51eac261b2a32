/*
 * Converts a click on the minimap rectangle into world map coordinates and raises the static
 * OnClickMiniMap event with them. The map's Size.Y is used as the Z extent.
 */
using System;

using Assets.Other.Components.Map.Scripts;

using Doozy.Engine.UI;

using Hope.Common.Meta.Model;
using Hope.Common.Model;

using UnityEngine;
using UnityEngine.EventSystems;

public class MiniMapDriver : MonoBehaviour,IPointerClickHandler
{
    private Camera uiCamera;
    private RectTransform MiniMapRect;

    public static event Action<Vector> OnClickMiniMap;

    private void Awake()
    {
        uiCamera = Camera.main;
        MiniMapRect = GetComponent<RectTransform>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        float mapSize_X = MapManager.Meta.Size.X;
        float mapSize_Z = MapManager.Meta.Size.Y;
        // Passing a null camera treats the mouse position as screen space for an overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(MiniMapRect, Input.mousePosition, null, out var localpoint);

        // This shifts the pivot-relative point by half the rect size, so with a centred pivot the
        // bottom-left corner becomes (0,0). For example, on a 200x100 rect with a 400x300 map,
        // local (50,-25) becomes (150,25) and then maps to (300,75).
        localpoint += new Vector2(MiniMapRect.rect.width / 2, MiniMapRect.rect.height / 2);
        Vector target = new Vector(
            localpoint.x / MiniMapRect.rect.width * mapSize_X,
            localpoint.y / MiniMapRect.rect.height * mapSize_Z);
        OnClickMiniMap?.Invoke(target);
    }
}
