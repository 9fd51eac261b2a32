/*
 * Sizes a map from its sprite and moves it: Init, called from Awake, floors the sprite size into
 * Size and moves the object to half the sprite size, keeping its z.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClientMap : MonoBehaviour, IPointerClickHandler
{
    [Header("地图名")] public string MapName;
    [Header("地图大小")] public Vector2 Size;

    [Header("大地图")] public SpriteRenderer SpriteRenderer;

    protected void Awake()
    {
        Init();
    }

    public void Init()
    {
        Size.x = (int)Math.Floor(SpriteRenderer.size.x);
        Size.y = (int)Math.Floor(SpriteRenderer.size.y);

        var pos = new Vector3()
        {
            x = SpriteRenderer.size.x / 2,
            y = SpriteRenderer.size.y / 2,
            z = this.transform.position.z,
        };

        // Example: a 100.6 by 50.2 sprite gives Size 100 by 50 and position (50.3, 25.1, z), from
        // the unfloored size.
        this.transform.position = pos;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        var mousePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }
}
