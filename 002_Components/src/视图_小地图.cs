/*
 * Renders the current map into a minimap panel: an orthographic camera draws into a RenderTexture
 * shown by a RawImage, and markers for the hero, a clicked target, teleporters and NPCs are placed
 * over it. OnShowStart reads the map size from MapManager.Meta and starts the ShowMiniMap
 * coroutine. That coroutine sizes the texture, the camera and the panel, then rebuilds the
 * teleporter and NPC markers. While the panel is open, Update moves the hero marker each frame,
 * and clicks reported by MiniMapDriver move the target marker. Every marker uses one conversion:
 * scene coordinate divided by map size, times MiniMapRect size, minus half that size.
 */
using Assets.Other.Components.Map.Scripts;


using Doozy.Engine;
using Doozy.Engine.UI;

using Hope.Common.Code;

using MEC;

using Peppermint.DataBinding;

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class 视图_小地图 : BaseViewModel<视图_小地图>
{
    public Camera MiniMapCamera;
    public RawImage RawImage;




    private string _title;

    [Bindable]
    public string Title
    {
        get { return _title; }
        set
        {
            SetProperty(ref _title, value);
        }
    }

    /// <summary>
    /// Map size in scene units, set in OnShowStart. Every scene-to-panel conversion divides by
    /// these, so they must be set before any marker is placed.
    /// </summary>
    private float o_map_width;
    private float o_map_height;
    /// <summary>
    /// Set by OnShowStart and cleared by OnHideStart. Update does nothing while it is false.
    /// </summary>
    private bool isOpen = false;
    private RenderTexture _miniMapTexture;
    public float Offset_Y = 100f;
    public float Offset_X = 100f;

    /// <summary>
    /// These lists hold the marker clones made by LoadTeleport and LoadNpcs, so the next show can
    /// destroy them before making new ones.
    /// </summary>
    private System.Collections.Generic.List<GameObject> teleportList = new List<GameObject>();
    private System.Collections.Generic.List<MiniMapNpcItem> npcItemList = new List<MiniMapNpcItem>();

    /// <summary>
    /// The static event is subscribed only while this component is enabled, and OnDisable removes
    /// the handler again.
    /// </summary>
    private void OnEnable()
    {
        MiniMapDriver.OnClickMiniMap += OnClickMiniMap;
    }
    private void OnDisable()
    {
        MiniMapDriver.OnClickMiniMap -= OnClickMiniMap;
    }
    private byte _targetX;

    [Bindable]
    public byte TargetX
    {
        get { return _targetX; }
        set
        {
            SetProperty(ref _targetX, value);
        }
    }
    private byte _targetY;

    [Bindable]
    public byte TargetY
    {
        get { return _targetY; }
        set
        {
            SetProperty(ref _targetY, value);
        }
    }



    private byte _currentX;

    [Bindable]
    public byte CurrentX
    {
        get { return _currentX; }
        set
        {
            SetProperty(ref _currentX, value);
        }
    }
    private byte _currentY;

    [Bindable]
    public byte CurrentY
    {
        get { return _currentY; }
        set
        {
            SetProperty(ref _currentY, value);
        }
    }

    private string _mapName;

    [Bindable]
    public string MapName
    {
        get { return _mapName; }
        set
        {
            SetProperty(ref _mapName, value);
        }
    }

    public Transform HeroTransform;
    public Transform TargetTranform;
    public UIView _View;

    AsyncOperationHandle<Sprite> _miniMapHandler;

    public RectTransform MiniMapRect;

    /// <summary>
    /// p is in scene coordinates. The click is ignored entirely, with no target change, when the
    /// hero has no move control.
    /// </summary>
    private void OnClickMiniMap(Hope.Common.Model.Vector p)
    {
        GameLog.Info("you clicked at mini map = {0}", p);


        if (!HeroManager.HasMoveControl)
        {
            return;
        }

        // The byte cast drops the fraction, and any value outside 0–255 wraps.
        TargetX = (byte)p.X;
        TargetY = (byte)p.Y;

        //这里传过来的是场景坐标
        var x = p.X / o_map_width * MiniMapRect.rect.width;
        var y = p.Y / o_map_height * MiniMapRect.rect.height;

        // Example: map 200x100, MiniMapRect 800x400, click (50,25) gives x=200 and y=100.
        // Subtracting (400,200) gives (-200,-100), a position measured from the middle of the
        // rect.
        TargetTranform.localPosition = new Vector2(x, y) - new Vector2(MiniMapRect.rect.width / 2, MiniMapRect.rect.height / 2);
    }

    protected override void OnStart()
    {

        // The static monster request is sent only from OnStart, not on each show.
        NetworkFactory.SendOperationEvent(OperationEventCode.申请地图上静态怪物);

    }

    protected override void OnShowStart()
    {
        isOpen = true;
        o_map_width = Assets.Other.Components.Map.Scripts.MapManager.Meta.Size.X;
        o_map_height = Assets.Other.Components.Map.Scripts.MapManager.Meta.Size.Y;
        // The coroutine gets the sizes as arguments. The fields are also set, because the click,
        // Update and marker code read them.
        StartCoroutine(ShowMiniMap(o_map_width, o_map_height));
    }

    protected override void OnShowFinished()
    {

    }
    protected override void OnHideStart()
    {

        isOpen = false;

        // Disabling the camera stops it rendering into the texture while the panel is hidden.
        // ShowMiniMap enables it again.
        MiniMapCamera.enabled = false;
    }
    protected override void OnHideFinished()
    {

    }

    /// <summary>
    /// Runs as a coroutine. After the end of the current frame, it rebuilds the texture, places the
    /// camera over the map's centre, fits MiniMapRect to the view, and then places the markers.
    /// </summary>
    public System.Collections.IEnumerator ShowMiniMap(float o_map_width, float o_map_height)
    {
        MiniMapCamera.enabled = true;

        yield return new WaitForEndOfFrame();

        // The parameters shadow the fields, so this truncation changes only the local copies. The
        // marker code still divides by the untruncated fields.
        o_map_width = (int)o_map_width;
        o_map_height = (int)o_map_height;

        // The texture is 20 pixels per map unit, so a 200x100 map gets 4000x2000 with a 24-bit
        // depth buffer. A new texture is made on every show, and the previous one is destroyed.
        if (_miniMapTexture != null)
        {
            MiniMapCamera.targetTexture = null;
            RawImage.texture = null;
            UnityEngine.Object.Destroy(_miniMapTexture);
        }
        _miniMapTexture = new RenderTexture((int)o_map_width * 20, (int)o_map_height * 20, 24);
        MiniMapCamera.targetTexture = _miniMapTexture;
        RawImage.texture = _miniMapTexture;

        // The orthographic size is half the visible height, so the full map height fits. The
        // texture's aspect equals width/height, so the horizontal half-extent is width/2 and the
        // whole map is framed.
        MiniMapCamera.orthographicSize = o_map_height / 2;
        //摄像机在地图中心
        MiniMapCamera.transform.position =
            new Vector3(
            o_map_width / 2,
            50,
            o_map_height / 2);

        MapName = Assets.Other.Components.Map.Scripts.MapManager.Meta.Name;


        //根据地图宽高比例设置自适应
        var widthRange = _View.RectTransform.rect.width;
        var heightRange = _View.RectTransform.rect.height;

        // The fit box is the view's size minus Offset_X on the left and right and Offset_Y on the
        // top and bottom.
        var maxWidth = widthRange - Offset_X * 2;
        var maxHeight = heightRange - Offset_Y * 2;

        var maxRatio = (float)maxWidth / maxHeight;

        var mapRatio = (o_map_width / o_map_height);
        Vector2 v = default;
        // Example: a 1280x720 view with offsets of 100 gives a 1080x520 box, ratio about 2.08. A
        // 200x100 map has ratio 2, which is not greater, so the height is 520 and the width is
        // 1040.
        if (mapRatio > maxRatio)
        {
            v.x = (int)maxWidth;
            v.y = (int)(v.x / mapRatio);
        }
        else
        {
            v.y = (int)maxHeight;
            v.x = (int)(v.y * mapRatio);
        }

        MiniMapRect.sizeDelta = v;


        // These run after sizeDelta is set, because they scale positions by MiniMapRect.rect.
        LoadNpcs();
        LoadTeleport();
    }

    void LoadTeleport()
    {
        // The template stays hidden, and only clones are shown. ToArray copies the list so items
        // can be removed from it inside the loop.
        teleportTemplate.SetActive(false);
        foreach (var item in teleportList.ToArray())
        {
            UnityEngine.Object.Destroy(item.gameObject);
            teleportList.Remove(item);
        }

        // In a copy, no markers are made; the old ones were already destroyed above.
        if (GameManager.IsInCopy)
        {
            return;
        }
        var list = Hope.Common.Meta.MetaTable<Hope.Common.Meta.Model.TeleporterObject>.ItemList.Where(p => p.From == Assets.Other.Components.Map.Scripts.MapManager.Meta.Name);
        foreach (var l in list)
        {
            var x = l.TeleportPosition.X / o_map_width * MiniMapRect.rect.width;
            var y = l.TeleportPosition.Y / o_map_height * MiniMapRect.rect.height;
            // The clone is parented to MiniMapRect. Its localPosition is then overwritten with the
            // converted coordinate.
            var template = UnityEngine.Object.Instantiate(teleportTemplate, MiniMapRect.transform, true);
            template.transform.localPosition = new Vector2(x, y) - new Vector2(MiniMapRect.rect.width / 2, MiniMapRect.rect.height / 2);
            template.name = l.Target;
            template.SetActive(true);
            template.GetComponent<Text>().text = "至" + l.Target;
            teleportList.Add(template);
        }
    }
    void LoadNpcs()
    {
        npcItemTemplate.SetActive(false);
        foreach (var item in npcItemList.ToArray())
        {
            UnityEngine.Object.Destroy(item.gameObject);
            npcItemList.Remove(item);
        }

        if (GameManager.IsInCopy)
        {
            return;
        }
        // Only NPCs on this map, with a non-zero position and ShowInMiniMap set, get a marker.
        var npcList = Hope.Common.Meta.MetaTable<Hope.Common.Meta.Model.NpcObject>.ItemList.Where(p => p.Map.Name == Assets.Other.Components.Map.Scripts.MapManager.Meta.Name && !p.Position.IsZero && p.ShowInMiniMap);
        Debug.LogFormat("--------- {0},{1}", MiniMapRect.rect.width, MiniMapRect.rect.height);
        foreach (var n in npcList)
        {
            var x = n.Position.X / o_map_width * MiniMapRect.rect.width;
            var y = n.Position.Y / o_map_height * MiniMapRect.rect.height;
            var template = UnityEngine.Object.Instantiate(npcItemTemplate, MiniMapRect.transform, true);
            template.transform.localPosition = new Vector2(x, y) - new Vector2(MiniMapRect.rect.width / 2, MiniMapRect.rect.height / 2);
            template.name = n.Name;
            template.SetActive(true);
            var npcVM = template.GetComponent<MiniMapNpcItem>();
            npcVM.SetName(n, MongoDB.Bson.ObjectId.Empty);
            npcItemList.Add(npcVM);
        }
    }

    private void Update()
    {
        if (!isOpen)
        {
            return;
        }

        if (HeroManager.Instance != null &&
            HeroManager.Instance.ViewModel != null)
        {
            if (HeroManager.Instance.ViewModel.MyBinder != null)
            {

                // The hero's world position is converted into map coordinates, the same space as
                // the clicks and the metadata positions.
                var v = VectorConverter.Vector2ToVector(HeroManager.Instance.ViewModel.MyBinder.transform.position);
                CurrentX = (byte)v.X;
                CurrentY = (byte)v.Y;

                //这里传过来的是场景坐标
                var x = v.X / o_map_width * MiniMapRect.rect.width;
                var y = v.Y / o_map_height * MiniMapRect.rect.height;

                HeroTransform.localPosition = new Vector2(x, y) - new Vector2(MiniMapRect.rect.width / 2, MiniMapRect.rect.height / 2);



            }
        }

    }


    public GameObject teleportTemplate;
    public GameObject npcItemTemplate;

}
