/*
 * Builds a minimap whenever the bound view finishes showing. It reads the current map's size and
 * name from MapManager.Meta and hides the view's canvas. It then loads the map's sprite through
 * Addressables and fits the minimap rect inside the view, keeping the map's aspect ratio. Next it
 * destroys and recreates the NPC and teleporter markers at proportional positions. Finally it
 * re-enables the canvas. The properties notify bindings through SetProperty under the source name
 * "MapUiViewModel", and a HeroPathReachedEvent hides the target marker.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Other.Components.Map.Scripts;
using Doozy.Engine;
using Doozy.Engine.UI;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

public class MapUiViewModel : BindableMonoBehaviour
{
    public static MapUiViewModel Instance;

    /// <summary>
    /// Margin kept free on each side of the view; twice this value is subtracted from the view size
    /// before fitting.
    /// </summary>
    public float Offset_Y = 100;

    public float Offset_X = 100;

    private MapObject mapMeta;

    private string mapName;

    public string MapName
    {
        get => mapName;
        set => SetProperty(ref mapName, value);
    }


    private int positionX;

    public int PositionX
    {
        get => positionX;
        set => SetProperty(ref positionX, value);
    }

    private int positionY;

    public int PositionY
    {
        get => positionY;
        set => SetProperty(ref positionY, value);
    }

    public RectTransform MiniMapRect;
    public Image MiniMapImage;

    private AsyncOperationHandle<Sprite> _miniMapHandler;
    public UIView _View;
    public GameObject npcItemTemplate;
    public GameObject teleportTemplate;


    public Transform HeroTransform;
    public Transform TargetTranform;


    //大地图的宽
    private float o_map_width;

    //大地图的高
    private float o_map_height;

    /// <summary>
    /// Markers for the current map; each rebuild destroys and removes all existing entries first.
    /// </summary>
    List<MiniMapNpcItem> npcItemList = new List<MiniMapNpcItem>();

    List<GameObject> teleportList = new List<GameObject>();

    bool isOpen;

    private Canvas MiniMapCanvas;

    public AssetReference refs;

    private void Awake()
    {
        Instance = this;
        MiniMapCanvas = _View.GetComponent<Canvas>();
    }

    private void OnEnable()
    {
        Message.AddListener<HeroPathReachedEvent>(OnEvent);
    }

    private void OnDisable()
    {
        Message.RemoveListener<HeroPathReachedEvent>(OnEvent);
    }

    // Start is called before the first frame update
    private void Start()
    {
        MapName = "长安城";
        PositionX = 0;
        PositionY = 0;

        // The minimap is built only when the show behaviour finishes; OnDestroy removes all
        // listeners from both events.
        _View.ShowBehavior.OnFinished.Event.AddListener(OnViewShow);
        _View.HideBehavior.OnFinished.Event.AddListener(OnViewHide);
        BindingHelper.AddSource("MapUiViewModel", this);
    }

    private void OnViewHide()
    {
        isOpen = false;
    }

    private void OnViewShow()
    {
        o_map_width = MapManager.Meta.Size.X;
        o_map_height = MapManager.Meta.Size.Y;
        Debug.LogFormat("grath width={0},depth={1}", o_map_width, o_map_height);

        MapName = MapManager.Meta.Name;
        isOpen = true;

        // The canvas stays hidden while the sprite loads and the markers are rebuilt; ShowMiniMap
        // re-enables it at the end.
        MiniMapCanvas.enabled = false;
        StartCoroutine(ShowMiniMap(o_map_width, o_map_height));
    }

    public IEnumerator ShowMiniMap(float o_map_width, float o_map_height)
    {
        // The key is built from the map's Prefab value; the coroutine resumes once the load
        // completes.
        _miniMapHandler = Addressables.LoadAssetAsync<Sprite>($"Address/地图/小地图/{MapManager.Meta.Prefab}.jpg");
        yield return _miniMapHandler;
        MiniMapImage.sprite = _miniMapHandler.Result;

        //重新计算大小
        //小地图比率
        float o_ratio = o_map_width / o_map_height;
        var maxWidth = _View.RectTransform.rect.width;
        var maxHeight = _View.RectTransform.rect.height;


        var maxW = maxWidth - Offset_X * 2; //最大宽度-X方向偏移
        var maxH = maxHeight - Offset_Y * 2; //最大高度-Y方向偏移
        var m_ratio = (float)maxW / maxH;
        Vector2 size = new Vector2();
        // Example: view 1000x800 with offsets 100 gives 800x600 (ratio 1.33); a 2000x1000 map
        // (ratio 2) is wider, so the size becomes 800x400, while a 1000x1000 map (ratio 1) takes
        // the else branch and becomes 600x600.
        if (o_ratio > m_ratio) //如果小地图比率大于原始比率
        {
            size.x = (int)maxW;
            size.y = (int)(size.x / o_ratio);
        }
        else
        {
            size.y = (int)maxH;
            size.x = (int)(size.y * o_ratio);
        }

        MiniMapRect.sizeDelta = size;

        // The markers read the rect size to place themselves, so they load after the resize.
        LoadNpcs();
        LoadTeleport();

        MiniMapCanvas.enabled = true;
    }

    private void LoadNpcs()
    {
        npcItemTemplate.SetActive(false);
        TargetTranform.gameObject.SetActive(false);

        // Looping over a ToArray copy lets items be removed from the list inside the loop, which
        // would throw if the list itself were enumerated.
        foreach (var item in npcItemList.ToArray())
        {
            Destroy(item.gameObject);
            npcItemList.Remove(item);
        }


        // When IsInCopy is set, old markers are still cleared but no new ones are created.
        if (GameManager.IsInCopy)
            return;

        // Matches against mapName, which OnViewShow sets from the map metadata before this runs.
        var npcList = MetaTable<NpcObject>.ItemList.Where(p => p.Map.Name == mapName && !p.Position.IsZero && p.ShowInMiniMap);


        Debug.LogFormat("--------- {0},{1}", MiniMapRect.rect.width, MiniMapRect.rect.height);
        foreach (var npcObj in npcList)
        {
            // Map coordinates are scaled to the rect. Example: map 2000x1000, rect 800x400, NPC at
            // (500,250) gives (200,100). Subtracting half the rect, (400,200), gives a local
            // position of (-200,-100), measured from the rect's centre.
            var x = npcObj.Position.X / o_map_width * MiniMapRect.rect.width;
            var y = npcObj.Position.Y / o_map_height * MiniMapRect.rect.height;
            Debug.LogFormat("npc name = {0} at {1},{2},{3}", npcObj.Name, npcObj.Position, x, y);
            var item = Instantiate(npcItemTemplate, MiniMapRect.transform, true);
            item.transform.localPosition = new Vector2(x, y) - new Vector2(MiniMapRect.rect.width / 2, MiniMapRect.rect.height / 2);
            item.name = npcObj.Name;
            item.SetActive(true);
            var npcItem = item.GetComponent<MiniMapNpcItem>();
            npcItem.SetName(npcObj, MongoDB.Bson.ObjectId.Empty);
            npcItemList.Add(npcItem);
        }
    }

    private void LoadTeleport()
    {
        teleportTemplate.SetActive(false);
        foreach (var item in teleportList.ToArray())
        {
            Destroy(item.gameObject);
            teleportList.Remove(item);
        }

        if (GameManager.IsInCopy)
            return;


        var teleports = MetaTable<TeleporterObject>.ItemList.Where(p => p.From == mapName);

        foreach (var teleportObj in teleports)
        {
            var x = teleportObj.TeleportPosition.X / o_map_width * MiniMapRect.rect.width;
            var y = teleportObj.TeleportPosition.Y / o_map_height * MiniMapRect.rect.height;
            Debug.LogFormat("teleport name = {0} at {1},{2},{3}", teleportObj.Target, teleportObj.TeleportPosition, x, y);
            var item = Instantiate(teleportTemplate, MiniMapRect.transform, true);
            item.transform.localPosition = new Vector2(x, y) - new Vector2(MiniMapRect.rect.width / 2, MiniMapRect.rect.height / 2);
            item.name = teleportObj.Target;
            item.SetActive(true);
            item.GetComponent<Text>().text = "至" + teleportObj.Target;
            this.teleportList.Add(item);
        }


    }

    private void OnDestroy()
    {
        _View.ShowBehavior.OnFinished.Event.RemoveAllListeners();
        _View.HideBehavior.OnFinished.Event.RemoveAllListeners();
    }

    // Update is called once per frame
    private void Update()
    {
    }


    /// <summary>
    /// The listener is registered only while this component is enabled.
    /// </summary>
    private void OnEvent(HeroPathReachedEvent obj)
    {
        TargetTranform.gameObject.SetActive(false);
    }
}
