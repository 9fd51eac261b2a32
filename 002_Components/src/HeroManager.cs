/*
 * Drives the locally controlled hero on the map. It takes the hero's view model from the server's
 * 客户端设置主控 event. It turns ground clicks, minimap NPC clicks and server 英雄操作 events into
 * destinations, detects arrival each frame, and loads map clips as the hero crosses whole grid
 * cells. Most state is static (Instance, Id, ControllerId, TargetMmoId, IsTeleporting), so other
 * code reads it through the class. Movement needs HasMoveControl, which needs ViewModel set by
 * Mmo_设置主控 and Id equal to ControllerId. A coroutine reports position to the server once a second,
 * and battle start and end messages hide and show the hero and its followers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Other.Components.Map.Scripts;
using Assets.Scripts.视图;
using Components.Battle.Scripts;
using Components.Mmo.Scripts;
using Doozy.Engine;
using Hope.Common;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using Peppermint.DataBinding;
using UnityEngine;

public class HeroManager : BindableMonoBehaviour
{
    public static HeroManager Instance;
    /// <summary>
    /// Arrival radius used when the target is a unit. Ground targets use a fixed 0.1 instead, both
    /// in Update and in SetPositionByClient.
    /// </summary>
    public float triggerDistance = 0.1f;
    public ARPGCameraController aRpgCamera;
    public MobileARPGCameraController mobileRpgCamera;
    /// <summary>
    /// Last rounded grid cell handled by Update. Both coordinates start at 0, so a hero standing in
    /// cell (0,0) raises no first event.
    /// </summary>
    private int _characterLastPositionX;
    private int _characterLastPositionY;
    /// <summary>
    /// True while TargetMmoId names a unit, and false for a plain ground point.
    /// </summary>
    private bool _hasTarget;
    /// <summary>
    /// Position last sent by SendPosition. It starts at Vector3.zero.
    /// </summary>
    private Vector3 _lastPosition;
    /// <summary>
    /// Cleared when a teleport begins and set after the destination clips and teleports are loaded.
    /// It stays false if the target map is not found.
    /// </summary>
    public bool isLevelReady = false;
    public static ObjectId Id;
    public static ObjectId FactionId;
    public static int PlayerId;
    public static int ServerId;
    public static string HeroName;
    public static CharacterObject CharacterMeta;
    /// <summary>
    /// Id of whoever controls this hero. It is set from key 5 of 客户端设置主控, or to Id when that key is
    /// absent, and HasMoveControl compares it with Id.
    /// </summary>
    public static ObjectId ControllerId;
    public static bool IsFirstLoadFinished;
    public static bool ClientReady;
    public static bool IsTeleporting;
    /// <summary>
    /// Unit the hero is walking to. ObjectId.Empty means a ground point, which selects the 0.1
    /// arrival radius and skips the server arrival notice.
    /// </summary>
    public static ObjectId TargetMmoId;

    public MmoItemViewModel ViewModel { get; set; }

    private void Awake()
    {
        Instance = this;


        aRpgCamera.enabled = false;
        mobileRpgCamera.enabled = true;
    }

    private void Start()
    {
        Message.AddListener<BattleStartMessage>(OnMMEvent);
        Message.AddListener<BattleEndMessage>(OnMMEvent);


        // Runs for the whole life of the component, sending position reports.
        StartCoroutine(SendPosition());

        PlayerInputController.OnClickGroundAction += OnPointerClickGround;
        MiniMapNpcItem.OnClick += OnClickMiniMapNpc;
        NetworkFactory.AddEventListener(EventCode.英雄操作, OnSetDestination);
        NetworkFactory.AddSubEventListener(SubEventCode.客户端设置主控, Mmo_设置主控);
    }

    private void OnDestroy()
    {
        // Removes each subscription made in Start.
        NetworkFactory.RemoveEventListener(EventCode.英雄操作, OnSetDestination);
        Message.RemoveListener<BattleStartMessage>(OnMMEvent);
        Message.RemoveListener<BattleEndMessage>(OnMMEvent);

        PlayerInputController.OnClickGroundAction -= OnPointerClickGround;
        MiniMapNpcItem.OnClick -= OnClickMiniMapNpc;
        NetworkFactory.RemoveSubEventListener(SubEventCode.客户端设置主控, Mmo_设置主控);
    }

    public float GetCameraDistance()
    {
        return mobileRpgCamera.startingDistance;
    }

    /// <summary>
    /// Waits until end of frame, then points the mobile camera at the hero's binder and marks its
    /// path as the hero's. Any exception is logged and handed to 解决卡机 instead of ending the
    /// coroutine.
    /// </summary>
    public IEnumerator SetupCamera(Vector3 targetPosition)
    {
        yield return new WaitForEndOfFrame();
        try
        {
            ViewModel.MyBinder.ModelBox.FooterTrigger.CanTriggerEnter2D = true;
            mobileRpgCamera.target = ViewModel.MyBinder.transform;
            ViewModel.MyBinder.MmoPath.IsHero = true;
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat($"SetupCamera出现严重错误:" + e.Message);
            BaseViewModel<视图_系统设置>.Instance.解决卡机();
        }

        // ClientReady is static, so only the first call sends 进度通知, half a second later. Later
        // 设置主控 events re-point the camera without reporting again.
        if (ClientReady == false)
        {
            ClientReady = true;
            yield return new WaitForSeconds(0.5f);
            NetworkFactory.SendOperationEvent(OperationEventCode.进度通知);
        }
    }

    public void TeleportMain(Vector3 targetPosition)
    {
        Debug.LogFormat("TeleportMain " + targetPosition.ToString());
        Instance.ViewModel.TeleportPosition = targetPosition;
        StopMove(); //创建时阻止移动。否则移动速度会变成2倍，因为新生成时重复SetDestination
    }

    public void StopMove()
    {
        if (Instance.ViewModel != null)
        {
            Instance.ViewModel.StopMove();
        }
    }


    private void Mmo_设置主控(EventData response)
    {
        try
        {
            Debug.LogFormat("********* Mmo_设置主控");
            GameUtils.TryReadDic(response.Parameters, 4, out Vector position);
            // When key 5 is missing the hero controls itself, so HasMoveControl becomes true.
            if (!GameUtils.TryReadDic(response.Parameters, 5, out ObjectId controllerId))
            {
                Debug.LogFormat("*********A1");
                ControllerId = Id;
            }
            else
            {
                Debug.LogFormat("*********A2");
                ControllerId = controllerId;
            }

            // ViewModel must be assigned here first, because TeleportMain and SetupCamera both
            // read it.
            ViewModel = MmoManager.Instance.BatchAddMmo(response.Parameters);

            TeleportMain(VectorConverter.VectorToVector2(position));

            StartCoroutine(SetupCamera(VectorConverter.VectorToVector2(position)));
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat($"设置主控出现严重错误:" + e.Message);
            BaseViewModel<视图_系统设置>.Instance.解决卡机();
        }
    }

    //是否有移动的权限(如果被玩家控制，则只有在玩家离线时，他的英雄才能移动)
    public static bool HasMoveControl
    {
        // Reads Instance, so Awake must have run. True only when the view model exists, Id is not
        // Empty, and Id equals ControllerId.
        get
        {
            if (Instance.ViewModel == null)
            {
                return false;
            }

            if (Id == ObjectId.Empty)
            {
                return false;
            }

            if (Id == ControllerId)
            {
                return true;
            }

            return false;
        }
    }


    //监听MmoPath的位置变化
    void Update()
    {
        if (ViewModel == null)
        {
            return;
        }

        MmoItemBinder heroBinder = ViewModel.MyBinder;
        if (heroBinder == null)
        {
            return;
        }

        if (TargetMmoId == ObjectId.Empty) //当目标是点击的地面时，到达点
        {
            // Skipped while the path is stopped, so arrival is handled only for a path that is
            // moving.
            if (!heroBinder.MmoPath.isStopped && heroBinder.MmoPath.remainingDistance <= 0.1)
            {
                heroBinder.MmoPath.StopMove();
                OnHeroReachedTarget();
            }
        }
        else //当目标是有效单位时，达到trigger距离时，到达点
        {
            if (!heroBinder.MmoPath.isStopped && heroBinder.MmoPath.remainingDistance <= triggerDistance)
            {
                heroBinder.MmoPath.StopMove();
                OnHeroReachedTarget();
            }
        }


        //将路径的移动，转化成位置事件，这些事件订阅就可以加载地图片段，和寻路让挡黑块
        var v = VectorConverter.Vector2ToVector(heroBinder.transform.position);
        // Math.Round rounds halves to even. Example: with last cell (3,5), a position of (3.4,
        // 5.6) gives (3,6); the y change of 1 raises OnHeroPositionChanged and starts clip
        // loading, while (3.4, 5.4) changes nothing.
        var x1 = (int) Math.Round(v.X);
        var y1 = (int) Math.Round(v.Y);
        if (Math.Abs(x1 - _characterLastPositionX) >= 1 ||
            Math.Abs(y1 - _characterLastPositionY) >= 1)
        {
            _characterLastPositionX = x1;
            _characterLastPositionY = y1;

            var v1 = new Vector(x1, y1);
            OnHeroPositionChanged?.Invoke(v1);
            StartCoroutine(LoadClips(v1));
        }
    }

    /// <summary>
    /// Clears unused clips and shows active ones only after MapManager has finished loading clips
    /// around this cell.
    /// </summary>
    private IEnumerator LoadClips(Vector v)
    {
        yield return StartCoroutine(MapManager.Instance.LoadClips(v));
        MapManager.Instance.ClearUnUsedClips(v);
        MapManager.Instance.ShowActiveClips();
    }


    /// <summary>
    /// Called on arrival, from Update or directly from SetPositionByClient when the hero is already
    /// close enough. It does nothing without a binder or without move control.
    /// </summary>
    public void OnHeroReachedTarget()
    {
        if (ViewModel.MyBinder == null)
        {
            Debug.LogFormat("hero mmo path 未就绪");

            return;
        }

        if (!HasMoveControl)
        {
            return;
        }

        // Freezes the path for both ground and unit targets before deciding whether the server
        // needs a notice.
        ViewModel.MyBinder.MmoPath.isStopped = true;
        ViewModel.MyBinder.MmoPath.canSearch = false;
        ViewModel.MyBinder.MmoPath.canMove = false;


        // Ground points end here, with no arrival event sent.
        if (TargetMmoId == ObjectId.Empty)
        {
            return;
        }


        var v = VectorConverter.Vector2ToVector(ViewModel.MyBinder.transform.position);
        Debug.LogFormat("OnHeroReachedTarget {0},{1}", v, TargetMmoId);
        // Tells the server which unit was reached and fires HeroPathReachedEvent. It then clears
        // the target, so later arrivals count as ground until a new unit is chosen.
        NetworkFactory.SendOperationEvent(OperationEventCode.当英雄到达目标地点, TargetMmoId);
        HeroPathReachedEvent.Trigger();
        _hasTarget = false;
        TargetMmoId = ObjectId.Empty;
    }

    public static void OnSetTargetMap(byte mapId, Vector position)
    {
        // Runs Teleport as a coroutine on the single Instance.
        Instance.StartCoroutine(Instance.Teleport(mapId, position));
    }

    /// <summary>
    /// 传送到某地图的某位置
    /// </summary>
    public IEnumerator Teleport(byte mapId, Vector position)
    {
        // A call made while a teleport is running is dropped, not queued.
        if (IsTeleporting)
        {
            yield break;
        }

        // Instance-bound units are cleared only when leaving for a different map. A teleport
        // within the same map keeps them.
        if (MapManager.Meta != null)
        {
            if (MapManager.Meta.Id != mapId)
            {
                MmoManager.Instance.ClearInstanceMmo();
            }
        }

        IsTeleporting = true;
        isLevelReady = false;

        var mapObject = MetaTable<MapObject>.ItemList.FirstOrDefault(p => p.Id == mapId);
        if (mapObject == null)
        {
            Debug.LogErrorFormat($"目标地图不存在:{mapId}");
            // Resets the flag so later teleports are not blocked.
            IsTeleporting = false;
            yield break;
        }

        Debug.LogFormat("start teleport to {0},{1},{2}", mapObject.Name, position, IsTeleporting);

        // Clips around the destination finish loading before the hero is placed there.
        yield return StartCoroutine(MapManager.Instance.LoadClips(position));

        ViewModel.TeleportPosition = VectorConverter.VectorToVector2(position);
        Debug.LogFormat("test777 传送到:" + VectorConverter.VectorToVector2(position).ToString());

        MapManager.Instance.ShowActiveClips();
        MapManager.Instance.ClearUnUsedClips(position);
        MapManager.Instance.LoadTeleports();

        isLevelReady = true;

        // Frees assets left by dropped clips before the next teleport is allowed.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        IsTeleporting = false;
    }

    /// <summary>
    /// Raised from Update with the rounded cell each time the hero enters a new cell.
    /// </summary>
    public static event Action<Vector> OnHeroPositionChanged;


    private void OnMMEvent(BattleStartMessage obj)
    {
        if (ViewModel == null)
        {
            return;
        }

        // Freezes movement, then hides the hero and every unit whose Leader is the hero. ToList
        // takes a snapshot of those units first.
        if (ViewModel.MyBinder != null) ViewModel.MyBinder.MmoPath.canMove = false;
        ViewModel.Hide();
        foreach (MmoItemViewModel vm in MmoManager.Instance.MmoViewModelList.Where(p =>
                     p.Leader == ViewModel).ToList())
        {
            vm.Hide();
        }
    }

    private void OnMMEvent(BattleEndMessage obj)
    {
        if (ViewModel == null)
        {
            return;
        }

        // Shows the hero and its followers again. Movement flags are left as they are.
        ViewModel.Show();
        foreach (MmoItemViewModel vm in MmoManager.Instance.MmoViewModelList.Where(p =>
                     p.Leader == ViewModel).ToList())
        {
            vm.Show();
        }
    }


    //打开点击目标的选择窗口
    public void OnPointerClickGround(Vector3 targetPosition, List<GameObject> objList)
    {
        // Clicks are ignored during battle and when the hero is controlled elsewhere.
        if (BattleManager.IsBattleActive)
        {
            return;
        }

        if (!HasMoveControl)
        {
            return;
        }

        TargetMmoId = ObjectId.Empty;
        clickedGroundPosition = targetPosition;
        List<ObjectId> list = new List<ObjectId>();

        foreach (GameObject obj in objList)
        {
            MmoItemBinder targetMmo = obj.gameObject.GetComponent<MmoItemBinder>();

            if (targetMmo != null)
            {
                // Minimap NPCs, 采集物, 传送阵 and the hero itself are never offered as targets.
                if (targetMmo.ViewModel.MmoType != MmoTypeCode.小地图Npc && targetMmo.ViewModel.MmoType != MmoTypeCode.采集物
                                                                          && targetMmo.ViewModel.MmoType !=
                                                                          MmoTypeCode.传送阵
                                                                          && targetMmo.ViewModel.Id != Id)
                {
                    list.Add(targetMmo.ViewModel.Id);
                }
            }
        }

        // With no selectable unit the hero moves to the point, and with one unit it targets that
        // unit. With more, the ids go to the 视图_选择点击目标 view.
        if (list.Count == 0)
        {
            选定目标单位(ObjectId.Empty);
            return;
        }

        if (list.Count == 1)
        {
            选定目标单位(list[0]);
            return;
        }

        Debug.LogFormat($"出现了多个目标，请选择一个吧 {list.Count}");
        BaseViewModel<视图_选择点击目标>.Instance.Show(list);
    }

    /// <summary>
    /// Click point stored by OnPointerClickGround. 选定目标单位 moves toward it whichever unit is chosen.
    /// </summary>
    private Vector3 clickedGroundPosition;

    public void 选定目标单位(ObjectId id)
    {
        // An id not found, including Empty, falls through to a ground move toward the stored click
        // point.
        MmoItemViewModel targetMmo = MmoManager.Instance.MmoViewModelList.FirstOrDefault(p => p.Id == id);
        if (targetMmo == null)
        {
            SetPositionByClient(clickedGroundPosition, id);
            return;
        }

        // 交互物 units get an interaction request instead of a walk.
        if (targetMmo.ViewModel.MmoType == MmoTypeCode.交互物)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.交互物ById, targetMmo.ViewModel.Id);
        }
        else
        {
            SetPositionByClient(clickedGroundPosition, id);
        }
    }

    private void OnClickMiniMapNpc(NpcObject npcObject)
    {
        //通过npcObject的名称和地图获取到Mmo
        KeyValuePair<MmoClientItem, MapObject> npcItem = MmoManager.NpcList.FirstOrDefault(p =>
            p.Key.Name == npcObject.Name &&
            p.Value == npcObject.Map);

        // The default KeyValuePair has a null Key, so an NPC not in NpcList is ignored.
        if (npcItem.Key != null)
        {
            SetPositionByClient(VectorConverter.VectorToVector2(npcObject.Position), npcItem.Key.Id);
        }
    }

    public void SetPositionByClient(Vector3 targetPosition, ObjectId mmoId)
    {
        TargetMmoId = mmoId;

        if (TargetMmoId == ObjectId.Empty)
        {
            _hasTarget = false;
        }
        else
        {
            _hasTarget = true;
        }

        // Already within range means arrival without any move request. Example: with
        // triggerDistance 0.1, a unit 0.05 away is reached at once.
        if (!_hasTarget)
        {
            if (Vector3.Distance(ViewModel.MyBinder.transform.position, targetPosition) <= 0.1)
            {
                OnHeroReachedTarget();
                return;
            }
        }
        else
        {
            if (Vector3.Distance(ViewModel.MyBinder.transform.position, targetPosition) <= triggerDistance)
            {
                OnHeroReachedTarget();
                return;
            }
        }

        // Sets the local destination and sends the same point to the server as 移动请求.
        ViewModel.Destination = targetPosition;
        NetworkFactory.SendOperation(OperationCode.移动请求,
            VectorConverter.Vector2ToVector(targetPosition));
    }

    private void OnSetDestination(EventData eventData)
    {
        Debug.LogFormat($"OnSetDestination");
        // Server-driven moves take the same path as local clicks, so they also send 移动请求.
        GameUtils.TryReadDic(eventData.Parameters, (byte) ParameterCode.Position, out Vector position);
        GameUtils.TryReadDic(eventData.Parameters, (byte) ParameterCode.TargetMmoId, out ObjectId targetMmoId);
        SetPositionByClient(VectorConverter.VectorToVector2(position), targetMmoId);
    }

    IEnumerator SendPosition()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);

            if (ViewModel == null)
            {
                continue;
            }

            if (ViewModel.MyBinder == null)
            {
                continue;
            }

            // Only moves of more than 1 unit since the last report are sent. Checks run once per
            // second.
            if (!(Vector3.Distance(ViewModel.MyBinder.transform.position, _lastPosition) > 1))
            {
                continue;
            }

            _lastPosition = ViewModel.MyBinder.transform.position;
            float x = _lastPosition.x;
            // World z is sent as the Vector's Y.
            float y = _lastPosition.z;
            var v = new Vector(x, y, 0f);

            NetworkFactory.SendUnReliableOperation(OperationCode.周期性通告位移, 10, v, ObjectId.Empty);
        }
    }
}
