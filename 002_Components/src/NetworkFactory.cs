/*
 * Wraps one Photon UDP peer in a Unity singleton that connects to the game server, pumps the peer
 * every frame and routes incoming responses, events and sub-events to static per-code listener
 * lists. Static send helpers pack their arguments into byte-keyed parameter dictionaries and send
 * only while the last reported status is Connect. Start must run before any traffic, because it
 * registers the custom serializers, creates the peer and subscribes the sub-event and
 * database-event dispatchers. Status changes update a bindable view model, trigger scene changes
 * and reconnects through GameManager, and are rebroadcast through a static event. Separate static
 * helpers make HTTP GET and POST calls and turn error bodies into on-screen messages.
 */
using Components.IPL.Scripts;
using Cysharp.Text;
using Doozy.Engine;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using CustomTypeCodes = Hope.Common.Protocol.HopeProtocol.CustomTypeCodes;

/// <summary>
/// The peer calls OnEvent, OnOperationResponse, OnStatusChanged and DebugReturn from inside
/// peer.Service, which Update calls, so these callbacks run during this component's Update.
/// </summary>
public class NetworkFactory : MonoBehaviour, IPhotonPeerListener
{
    public delegate void ResponseDelegate(OperationResponse response);
    public delegate void EventDelegate(EventData response);

    /// <summary>
    /// Created in Start with this object as its listener; it stays null until Start has run.
    /// </summary>
    protected PhotonPeer peer;
    /// <summary>
    /// These counters are copied from the peer's traffic stats every frame in Update. NonSerialized
    /// keeps Unity from saving them with the scene.
    /// </summary>
    [NonSerialized]
    public int ReliableCommandCountIn;
    [NonSerialized]
    public int UnreliableCommandCountIn;
    [NonSerialized]
    public int ReliableCommandCountOut;
    [NonSerialized]
    public int UnreliableCommandCountOut;
    [NonSerialized]
    public int ReliableEvent;
    [NonSerialized]
    public int UnreliableEvent;
    [NonSerialized]
    public int QueuedIncomingCommands;
    [NonSerialized]
    public int QueuedOutgoingCommands;
    [NonSerialized]
    public new bool TrafficStatsEnabled;
    [NonSerialized]
    public int WarningSize;
    [NonSerialized]
    public int CommandBufferSize;
    [NonSerialized]
    public int CommandLogSize;
    [NonSerialized]
    public int TimePingInterval;
    /// <summary>
    /// Static, so other code can read the latest round-trip time without the instance; Update
    /// overwrites it every frame.
    /// </summary>
    [NonSerialized]
    public static int RoundTripTime;
    [NonSerialized]
    public int ControlCommandCount;
    [NonSerialized]
    public int DisconnectTimeout;
    /// <summary>
    /// Holds the peer's vital-stats text, refreshed every frame; TextArea lets the inspector show
    /// it across several lines.
    /// </summary>
    [TextArea(10, 20)] public string NetworkStats;
    /// <summary>
    /// The last status reported to OnStatusChanged. Every send helper checks it, so nothing is sent
    /// until the peer has reported Connect.
    /// </summary>
    public static StatusCode StatusCode;
    public NetworkViewModel NetworkView;

    /// <summary>
    /// Registered in Start as the binding source "NetworkView". OnStatusChanged writes both
    /// properties on every status change.
    /// </summary>
    public class NetworkViewModel: Peppermint.DataBinding.BindableObject {
        private StatusCode statusCode;
        private string statusString;

        public StatusCode StatusCode { get => statusCode; set => SetProperty(ref statusCode, value); }
        public string StatusString { get => statusString; set => SetProperty(ref statusString, value); }
    }

    /// <summary>
    /// Set by the first instance to Awake. The static send helpers route through it.
    /// </summary>
    public static NetworkFactory Instance;
    protected bool isConnecting = false;
    private string _serverUrl;
    /// <summary>
    /// The first instance keeps itself and its view model across scene loads. Any later copy
    /// destroys its own GameObject, so one peer exists at a time.
    /// </summary>
    protected virtual void Awake() {
        if (Instance == null) {
            Instance = this;
            NetworkView = new NetworkViewModel();
            DontDestroyOnLoad(gameObject);
        }
        else {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Order matters: the custom types are registered before the peer is created, so it can
    /// serialize them from its first message. The two listeners go into static tables that outlive
    /// any single instance.
    /// </summary>
    protected virtual void Start() {
        registerTypes();
        Peppermint.DataBinding.BindingHelper.AddSource("NetworkView",NetworkView);
        peer = new PhotonPeer(this, ConnectionProtocol.Udp);
        // Allows channel ids 0 to 199, the range a caller of SendUnReliableOperation may pass.
        peer.ChannelCount = 200;
        peer.TrafficStatsEnabled = true;
        // SubEvent and DbEvent events pass through the general event table first and are then
        // fanned out by these two handlers.
        AddEventListener(EventCode.SubEvent, OnSubEvent);
        AddEventListener(EventCode.DbEvent, OnDbEvent);
    }
    /// <summary>
    /// Removal matches on Method and Target, so this removes only this instance's handlers and
    /// leaves another instance's untouched.
    /// </summary>
    private void OnDestroy() {
        RemoveEventListener(EventCode.SubEvent, OnSubEvent);
        RemoveEventListener(EventCode.DbEvent, OnDbEvent);
    }

    /// <summary>
    /// Sends activityId under key 1 and code under key 2, inside an Event operation tagged
    /// InvokeActivityMenu.
    /// </summary>
    public static void InvokeActivityMenu(byte activityId,byte code) {
        SendOperationEvent(OperationEventCode.InvokeActivityMenu, activityId, code);
    }
    /// <summary>
    /// Reads the sub-event code from the SubParam.SubEventCode key and dispatches on it. If the
    /// read fails, the event is dropped.
    /// </summary>
    private void OnSubEvent(EventData eventData) {
        SubEventCode subEventCode;
        if (eventData.Parameters.TryReadDic<SubEventCode>((byte)SubParam.SubEventCode, out subEventCode)) {
            SendEntityEventMessage(subEventCode, eventData);
        }
    }
    /// <summary>
    /// Reads keys 0, 1 and 2 without checking whether the reads succeed. A missing key 2 leaves
    /// userData null, and DBManager still receives the call.
    /// </summary>
    private void OnDbEvent(EventData eventData) {
        eventData.Parameters.TryReadDic<TableTypeCode>(0, out var tableTypeCode);
        eventData.Parameters.TryReadDic<TableOperationCode>(1, out var operationCode);
        Debug.LogFormat("on db event : {0},{1}", tableTypeCode, operationCode);
        eventData.Parameters.TryGetValue(2, out var userData);
        DBManager.TableOperation(tableTypeCode, operationCode, userData);
    }
    /// <summary>
    /// Service sends queued outgoing commands and dispatches received ones to the listener
    /// callbacks. The stat fields below then show the state after this frame's exchange.
    /// </summary>
    void Update() {
        peer.Service();
        if (peer != null) {
            ReliableCommandCountIn = peer.TrafficStatsIncoming.ReliableCommandCount;
            UnreliableCommandCountIn = peer.TrafficStatsIncoming.UnreliableCommandCount;
            ReliableCommandCountOut = peer.TrafficStatsOutgoing.ReliableCommandCount;
            UnreliableCommandCountOut = peer.TrafficStatsOutgoing.UnreliableCommandCount;
            TrafficStatsEnabled = peer.TrafficStatsEnabled;
            WarningSize = peer.WarningSize;
            CommandBufferSize = peer.CommandBufferSize;
            CommandLogSize = peer.CommandLogSize;
            TimePingInterval = peer.TimePingInterval;
            QueuedOutgoingCommands = peer.QueuedOutgoingCommands;
            RoundTripTime = peer.RoundTripTime;
            ControlCommandCount = peer.TrafficStatsIncoming.ControlCommandCount;
            DisconnectTimeout = peer.DisconnectTimeout;
            NetworkStats = peer.VitalStatsToString(true);
            QueuedOutgoingCommands = peer.QueuedOutgoingCommands;
        }
    }
    /// <summary>
    /// The debug-counter sub-event is handled only while this component is enabled.
    /// </summary>
    private void OnEnable() {
        AddSubEventListener(SubEventCode.MmoDebugInfo,OnMmo_调试信息);
    }
    private void OnDisable() {
        RemoveSubEventListener(SubEventCode.MmoDebugInfo, OnMmo_调试信息);
    }
    /// <summary>
    /// Positional arguments become keys starting at 1, so SendOperation(code, a, b) sends {1: a, 2:
    /// b}. The send is reliable on channel 0. With no instance it returns silently; when not
    /// connected it logs the attempt and drops it. More than 255 arguments wrap the byte key back
    /// to 0 and then repeat, and Dictionary.Add throws on the repeat.
    /// </summary>
    public static void SendOperation(OperationCode code, params object[] data) {
        if (Instance == null) {
            return;
        }
        if(StatusCode != StatusCode.Connect) {
            Debug.LogFormat("network not ready, can't send {0},StatusCode={1}", code.ToString(), StatusCode);
            return;
        }
        var dic = new Dictionary<byte, object>();
        for (int i = 0; i < data.Length; i++) {
            byte key = (byte)(i + 1);
            dic.Add(key, data[i]);
        }

        Instance.SendOperation(code, dic, true, 0);
    }
    /// <summary>
    /// Everything is sent as OperationCode.Event. The sub-operation code goes in as a short under
    /// ParameterCode.SubOperationCode, and the arguments follow at keys 1, 2 and so on.
    /// </summary>
    public static void SendOperationEvent(OperationEventCode code, params object[] data) {
        if (Instance == null) {
            return;
        }
        if (StatusCode != StatusCode.Connect) {
            Debug.LogFormat("network not ready, can't send {0}", code.ToString());
            return;
        }
        var dic = new Dictionary<byte, object>() {
            { (byte)ParameterCode.SubOperationCode,(short)code }
        };
        for (int i = 0; i < data.Length; i++) {
            byte key = (byte)(i + 1);
            dic.Add(key, data[i]);
        }

        Instance.SendOperation(OperationCode.Event, dic, true, 0);
    }

    /// <summary>
    /// Same as the enum overload, but it takes a raw short sub-operation code and passes it through
    /// unchanged.
    /// </summary>
    public static void SendOperationEvent(short code, params object[] data) {
        if (Instance == null) {
            return;
        }
        if (StatusCode != StatusCode.Connect) {
            Debug.LogFormat("network not ready, can't send {0}", code.ToString());
            return;
        }
        var dic = new Dictionary<byte, object>() {
            { (byte)ParameterCode.SubOperationCode,code }
        };
        for (int i = 0; i < data.Length; i++) {
            byte key = (byte)(i + 1);
            dic.Add(key, data[i]);
        }

        Instance.SendOperation(OperationCode.Event, dic, true, 0);
    }

    /// <summary>
    /// 常规发送事件
    /// </summary>
    public static void SendOperationEventByDic(OperationEventCode code, Dictionary<byte, object> dic) {
        if (Instance == null) {
            return;
        }
        if (StatusCode != StatusCode.Connect) {
            Debug.LogFormat("network not ready, can't send {0}", code.ToString());
            return;
        }
        // The key is added to the caller's own dictionary. If the key is already there, for
        // example when the same dictionary is sent twice, Dictionary.Add throws.
        dic.Add((byte)ParameterCode.SubOperationCode, (short)code);
        Instance.SendOperation(OperationCode.Event, dic, true, 0);
    }

    /// <summary>
    /// 不可靠发送消息，允许丢失
    /// </summary>
    public static void SendUnReliableOperation(OperationCode code, byte channelId, params object[] data) {
        // Sent unreliably on the given channel, which must be below the ChannelCount of 200 set in
        // Start. Keys start at 1, as in SendOperation.
        if (StatusCode != StatusCode.Connect) {
            Debug.LogFormat("network not ready, can't send {0}", code.ToString());
            return;
        }
        var dic = new Dictionary<byte, object>();
        for (int i = 0; i < data.Length; i++) {
            byte key = (byte)(i + 1);
            dic.Add(key, data[i]);
        }

        Instance.SendOperation(code, dic, false, channelId);
    }

    /// <summary>
    /// 常规发送
    /// </summary>
    public static void SendOperation(OperationCode code, Dictionary<byte, object> dic) {
        // Sends the caller's dictionary as it is, reliably on channel 0.
        if (StatusCode != StatusCode.Connect) {
            Debug.LogFormat("network not ready, can't send {0}", code.ToString());
            return;
        }

        Instance.SendOperation(code, dic, true, 0);
    }

    /// <summary>
    /// Every send helper ends here; this is the only place that hands operations to the peer.
    /// </summary>
    private void SendOperation(OperationCode operationCode, Dictionary<byte, object> parameter, bool sendReliable, byte channelId) {
        peer.OpCustom((byte)operationCode, parameter, sendReliable, channelId);
    }

    /// <summary>
    /// The URL is stored even when already connected, so a later ReConnect uses it. A connect
    /// attempt starts only when the status is not Connect. Inside a level, the "reconnect" UI event
    /// is sent first. The peer connects with a fixed application name string.
    /// </summary>
    public void Connect(string url) {
        _serverUrl = url;
        Debug.LogFormat("network status is {0}", StatusCode);
        if (StatusCode != StatusCode.Connect) {
            if (GameManager.IsInLevel) {
                GameEventMessage.SendEvent("reconnect");
            }
            isConnecting = true;
            peer.Connect(_serverUrl, "MmoDemo");
        }
    }
    /// <summary>
    /// Reuses the address from the last Connect call, which may be the cross-server address set by
    /// OnStatusChanged.
    /// </summary>
    public void ReConnect() {
        Connect(_serverUrl);
    }
    public void Disconnect() {
        peer.Disconnect();
    }
    /// <summary>
    /// The peer's debug messages are ignored.
    /// </summary>
    public void DebugReturn(DebugLevel level, string message) {
    }
    /// <summary>
    /// Copies four counters sent by the server, from keys 1 to 4, into the public fields below.
    /// These can be compared with the client-side counts kept in OnEvent.
    /// </summary>
    private void OnMmo_调试信息(EventData response) {
        response.Parameters.TryReadDic<int>(1, out SendSubEvent_实例添加数);
        response.Parameters.TryReadDic<int>(2, out SendSubEvent_实例删除数);
        response.Parameters.TryReadDic<int>(3, out CheckReliableQueue_实例添加数);
        response.Parameters.TryReadDic<int>(4, out CheckReliableQueue_实例删除数);
    }

    public int SendSubEvent_实例添加数;
    public int CheckReliableQueue_实例添加数;
    public int 实例添加数;
    public int Real实例添加数;

    public int SendSubEvent_实例删除数;
    public int CheckReliableQueue_实例删除数;
    public int 实例删除数;
    public int Real实例删除数;

    /// <summary>
    /// Before the normal dispatch, counts ServerAddInstance and ServerSyncInstanceChange sub-events
    /// into the client-side counters. Dispatch then goes through EventHandlers, which for SubEvent
    /// includes OnSubEvent.
    /// </summary>
    public void OnEvent(EventData eventData) {
        if (eventData.Code == (byte)EventCode.SubEvent) {
            var eventCode = (SubEventCode)(eventData[(byte)SubParam.SubEventCode]);
            if (eventCode == SubEventCode.ServerAddInstance) {
                实例添加数++;
            }
            else if (eventCode == SubEventCode.ServerSyncInstanceChange) {
                实例删除数++;
            }
        }

        SendEventMessage((EventCode)eventData.Code, eventData);
    }

    /// <summary>
    /// Listeners get the response first. Any non-zero return code is also logged, together with the
    /// server's debug message.
    /// </summary>
    public void OnOperationResponse(OperationResponse operationResponse) {
        SendResponseMessage((OperationCode)operationResponse.OperationCode, operationResponse);
        if (operationResponse.ReturnCode != 0) {
            GameLog.Info("return code = {0},message = {1}", operationResponse.ReturnCode, operationResponse.DebugMessage);
        }
    }
    /// <summary>
    /// Raised from OnStatusChanged, after the stored status and view model are updated. It is
    /// skipped on the early-return path.
    /// </summary>
    public static event Action<StatusCode> OnNetworkStatusChanged;
    /// <summary>
    /// The status is stored first so that the send helpers and listeners see the new value. A
    /// Disconnect while Level3_IPL exists but is not Ready sends the player home and returns at
    /// once. In that case listeners are not notified, isConnecting stays true, and the cross-server
    /// reconnect below does not run.
    /// </summary>
    public virtual void OnStatusChanged(StatusCode statusCode) {
        Debug.LogFormat("NetworkFactory OnStatusChanged to {0}", statusCode);
        StatusCode = statusCode;
        NetworkView.StatusCode = statusCode;
        NetworkView.StatusString = statusCode.ToString();
        // When the server ends the session and the recorded reason is still 断开连接, the reason is
        // changed to 被其他人顶号 before going home. The DisconnectByServerLogic check further down also
        // calls GoHome.
        if (statusCode == StatusCode.DisconnectByServerLogic && GameManager.DisconnectReason == GameManager.ClientDisconnectReason.断开连接) {
            GameManager.DisconnectReason = GameManager.ClientDisconnectReason.被其他人顶号;
            GameManager.Instance.GoHome();
        }
        if (Level3_IPL.Instance != null && Level3_IPL.Instance.Ready == false && statusCode == StatusCode.Disconnect) {
            Debug.LogFormat("********************A");
            GameManager.Instance.GoHome();
            return;
        }
        OnNetworkStatusChanged?.Invoke(statusCode);
        // GameManager hears about every successful connect. The network-error view is told only
        // when the level is already Ready.
        if (statusCode == StatusCode.Connect) {
            GameManager.Instance.OnConnected();
            if (Level3_IPL.Instance != null && Level3_IPL.Instance.Ready) {
                视图_网络异常.Instance.OnConnected();
            }
        }
        isConnecting = false;
        if (statusCode == StatusCode.DisconnectByServerLogic) {
            Debug.LogFormat("********************B");
            GameManager.Instance.GoHome();
        }
        // A disconnect for 进入跨服 is followed at once by a connect to the cross server named in the
        // settings (Server1). Connect stores that address, so later ReConnect calls target it too.
        if(statusCode == StatusCode.Disconnect && GameManager.DisconnectReason == GameManager.ClientDisconnectReason.进入跨服) {
            Instance.Connect(GameManager.Settings.Server1);
        }
    }

    /// <summary>
    /// Types registered through registType use FastSerializer and are also recorded in
    /// HopeProtocol. The rest use hand-written serializer pairs. The byte code is what goes on the
    /// wire, so each type needs its own code.
    /// </summary>
    protected void registerTypes() {
        registType<Chess>(CustomTypeCodes.ChessItem);
        registType<CreatureAttribute>(CustomTypeCodes.CreatureAttribute);
        registType<MmoClientItem>(CustomTypeCodes.MmoClientItem);
        registType<PropEntity>(CustomTypeCodes.PropEntity);
        registType<BattleInstruction>(CustomTypeCodes.BattleInstruction);
        registType<BattleState>(CustomTypeCodes.BattleState);

        //自定义类型编码
        PhotonPeer.RegisterType(typeof(ObjectId), (byte)CustomTypeCodes.ObjectId, HopeProtocol.SerializeObjectId, HopeProtocol.DeserializeObjectId);
        PhotonPeer.RegisterType(typeof(Vector), (byte)CustomTypeCodes.Vector, CustomProtocol.SerializeVector, CustomProtocol.DeserializeVector);
        PhotonPeer.RegisterType(typeof(BattleUnitId), (byte)CustomTypeCodes.BattleUnitId, CustomProtocol.SerializeBattleUnitId, CustomProtocol.DeserializeBattleUnitId);
        PhotonPeer.RegisterType(typeof(IntItem), (byte)CustomTypeCodes.BattleGain, CustomProtocol.SerializeGain, CustomProtocol.DeserializeGain);
        PhotonPeer.RegisterType(typeof(ByteItem), (byte)CustomTypeCodes.BattleSpell, CustomProtocol.SerializeSpell, CustomProtocol.DeserializeSpell);
        PhotonPeer.RegisterType(typeof(DateTime), (byte)CustomTypeCodes.DateTime, CustomProtocol.SerializeDateTime, CustomProtocol.DeserializeDateTime);
        PhotonPeer.RegisterType(typeof(IntIntItem), (byte)CustomTypeCodes.IntIntItem, CustomProtocol.SerializeIntInt, CustomProtocol.DeserializeIntInt);
        PhotonPeer.RegisterType(typeof(PropRequirementItem), (byte)CustomTypeCodes.PropRequirementItem, CustomProtocol.SerializePropRequirementItem, CustomProtocol.DeserializePropRequirementItem);
        PhotonPeer.RegisterType(typeof(LandVector), (byte)CustomTypeCodes.LandVector, CustomProtocol.SerializeLandVector, CustomProtocol.DeserializeLandVector);
        PhotonPeer.RegisterType(typeof(LandRegion), (byte)CustomTypeCodes.LandRegion, CustomProtocol.SerializeLandRegion, CustomProtocol.DeserializeLandRegion);
    }
    /// <summary>
    /// Registers the same code both with HopeProtocol and with the Photon peer, so the two tables
    /// stay in step.
    /// </summary>
    public static void registType<T>(CustomTypeCodes code) {
        HopeProtocol.registType<T>(code);
        PhotonPeer.RegisterType(typeof(T), (byte)code, FastSerializer<T>.Serialize, FastSerializer<T>.Deserialize);
    }

    /// <summary>
    /// Static and keyed by code. A list may hold the same callback twice; it is then invoked twice,
    /// and each remove call takes out one copy.
    /// </summary>
    public static readonly Dictionary<OperationCode, List<ResponseDelegate>> OperationHandlers = new Dictionary<OperationCode, List<ResponseDelegate>>();

    public static readonly Dictionary<EventCode, List<EventDelegate>> EventHandlers = new Dictionary<EventCode, List<EventDelegate>>();

    public static readonly Dictionary<SubEventCode, List<EventDelegate>> SubEventHandlers = new Dictionary<SubEventCode, List<EventDelegate>>();

    /// <summary>
    /// Null callbacks are rejected with an error log. The list for a code is created on first use.
    /// </summary>
    public static void AddResponseListener(OperationCode code, ResponseDelegate callback) {
        if (callback == null) {
            Debug.LogError("Failed to add listener because the given callback is null!");
            return;
        }

        if (!OperationHandlers.ContainsKey(code)) {
            OperationHandlers.Add(code, new List<ResponseDelegate>());
        }
        OperationHandlers[code].Add(callback);
    }

    public static void AddEventListener(EventCode code, EventDelegate callback) {
        if (callback == null) {
            Debug.LogError("Failed to add listener because the given callback is null!");
            return;
        }

        if (!EventHandlers.ContainsKey(code)) {
            EventHandlers.Add(code, new List<EventDelegate>());
        }
        EventHandlers[code].Add(callback);
    }
    public static void AddSubEventListener(SubEventCode code, EventDelegate callback) {
        if (callback == null) {
            Debug.LogError("Failed to add listener because the given callback is null!");
            return;
        }

        if (!SubEventHandlers.ContainsKey(code)) {
            SubEventHandlers.Add(code, new List<EventDelegate>());
        }
        SubEventHandlers[code].Add(callback);
    }
    /// <summary>
    /// Matching compares Method and Target instead of delegate identity, so a new delegate built
    /// from the same method group still matches. Only the first match is removed, and an emptied
    /// list stays in the dictionary. A null callback throws once the lambda reads callback.Method.
    /// </summary>
    public static void RemoveResponseListener(OperationCode code, ResponseDelegate callback) {
        if (!OperationHandlers.ContainsKey(code)) {
            return;
        }

        var handlers = OperationHandlers[code];
        var handler = handlers.Find(x => x.Method == callback.Method && x.Target == callback.Target);
        if (handler == null) return;

        handlers.Remove(handler);
    }

    public static void RemoveEventListener(EventCode code, EventDelegate callback) {
        if (!EventHandlers.ContainsKey(code)) {
            return;
        }

        var handlers = EventHandlers[code];
        var handler = handlers.Find(x => x.Method == callback.Method && x.Target == callback.Target);
        if (handler == null) return;

        handlers.Remove(handler);
    }
    public static void RemoveSubEventListener(SubEventCode code, EventDelegate callback) {
        if (!SubEventHandlers.ContainsKey(code)) {
            return;
        }

        var handlers = SubEventHandlers[code];
        var handler = handlers.Find(x => x.Method == callback.Method && x.Target == callback.Target);
        if (handler == null) return;

        handlers.Remove(handler);
    }
    /// <summary>
    /// Iterates over a ToArray snapshot, so a handler may add or remove listeners during dispatch.
    /// An exception from a handler stops the remaining handlers and propagates into peer.Service.
    /// </summary>
    private static void SendResponseMessage(OperationCode code, OperationResponse response) {
        if (!OperationHandlers.ContainsKey(code)) {
            return;
        }

        foreach (var handler in OperationHandlers[code].ToArray()) {
            handler.Invoke(response);
        }
    }
    private static void SendEventMessage(EventCode code, EventData eventData) {
        if (!EventHandlers.ContainsKey(code)) {
            return;
        }

        foreach (var handler in EventHandlers[code].ToArray()) {
            handler.Invoke(eventData);
        }
    }

    /// <summary>
    /// Protected so that subclasses can dispatch sub-events themselves.
    /// </summary>
    protected static void SendEntityEventMessage(SubEventCode code, EventData data) {
        if (!SubEventHandlers.ContainsKey(code)) {
            return;
        }

        foreach (var handler in SubEventHandlers[code].ToArray()) {
            handler.Invoke(data);
        }
    }

    /// <summary>
    /// Serializes as {"data":{"attributes":{...}}}, with the caller's key-value pairs under
    /// attributes.
    /// </summary>
    public class DiscuzRequestObject {
        public class Data {
            public Dictionary<string, string> attributes;
        }
        public Data data;
    }

    /// <summary>
    /// A coroutine: it does nothing unless started with StartCoroutine. The URL is ApiServer + "/"
    /// + route, so route "users" becomes ApiServer/users. The JSON body is encoded with
    /// Encoding.Default, the platform's default encoding.
    /// </summary>
    public static IEnumerator SendHttpPost(string route, string defaultErrorMessage, Dictionary<string, string> data, Action<string> callback) {
        DiscuzRequestObject body = new DiscuzRequestObject {
            data = new DiscuzRequestObject.Data {
                attributes = data
            }
        };
        byte[] bytes = Encoding.Default.GetBytes(JsonConvert.SerializeObject(body));


        var url = GameManager.Settings.ApiServer + "/" + route;

        {
            var webRequest = new UnityWebRequest(url, "POST") {
                uploadHandler = new UploadHandlerRaw(bytes),
                downloadHandler = new DownloadHandlerBuffer()
            };
            webRequest.SetRequestHeader("Content-Type", "application/json");
            // Waits for the request to finish before handing it to PostRequest, which then decides
            // between callback and error display.
            yield return webRequest.SendWebRequest();
            PostRequest(webRequest, defaultErrorMessage, callback);
        }
    }

    /// <summary>
    /// If Settings is not loaded it ends at once without a request, so callback never runs.
    /// </summary>
    public static IEnumerator SendHttpGet(string route, string defaultErrorMessage, Action<string> callback) {
        if (GameManager.Settings == null) {
            yield break;
        }
        var url = GameManager.Settings.ApiServer + "/" + route;
        Debug.LogFormat("Get URL: " + url);
        {
            var webRequest = UnityWebRequest.Get(url);
            yield return webRequest.SendWebRequest();
            PostRequest(webRequest, defaultErrorMessage, callback);
        }
    }

    /// <summary>
    /// err code http 422
    /// </summary>
    public static void PostRequest(UnityWebRequest webRequest, string defaultErrorMessage, Action<string> callback,Action<string> errorCallBack = null) {
        if (webRequest.isHttpError || webRequest.isNetworkError) {
            if (errorCallBack != null) {
                errorCallBack(webRequest.downloadHandler.text);
            }
            if (webRequest.responseCode == 422) {
                string body = webRequest.downloadHandler.text;
                var setting = new JsonSerializerSettings {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                var body_Object = JsonConvert.DeserializeObject<Error422Response>(body, setting);
                foreach (var error in body_Object.errors) {
                    Debug.LogErrorFormat("code={0}", error.code);
                    foreach(var detail in error.detail) {
                        Debug.LogErrorFormat("detail={0}", detail);
                        Components.IPL.Scripts.TopMessageViewModel.Show(detail);
                    }
                }
                return;
            }
            try {
                var e = JsonConvert.DeserializeObject<ErrorResponse>(webRequest.downloadHandler.text);
                foreach (var error in e.errors) {
                    if (error.code == "ban_user") {
                        Components.IPL.Scripts.TopMessageViewModel.Show("账号被禁用");
                    }
                    else if (error.code == "login_failed") {
                        Components.IPL.Scripts.TopMessageViewModel.Show("用户名或密码错误");
                    }
                    else {
                        Components.IPL.Scripts.TopMessageViewModel.Show(error.code);
                    }
                }
            } catch (Exception e) {
                Components.IPL.Scripts.TopMessageViewModel.Show(defaultErrorMessage + "(" + webRequest.responseCode + ")"+e.Message);
                Debug.LogErrorFormat("未知错误:{0},{1},{2}", webRequest.url, webRequest.error, webRequest.responseCode);
            }
        }
        else { 
            callback?.Invoke(webRequest.downloadHandler.text);
        }
    }

    /// <summary>
    /// Only status and code are mapped from each error; other JSON fields are ignored.
    /// </summary>
    public class ErrorResponse {
        public class Error {
            public int status;
            public string code;
        }
        public Error[] errors;
    }

    /// <summary>
    /// Blocks the calling thread until the response arrives. A WebException that carries a
    /// response, such as a 404, is still read for its body. Without a response, content gets the
    /// fixed failure text and the method returns false. The bearer header is added only for a
    /// non-empty token.
    /// </summary>
    public static bool SendGet(string url, out string content, string token = "") {
        var request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = "GET";
        request.ContentType = "application/json";
        request.Accept = "application/json";
        if (!string.IsNullOrEmpty(token)) {
            request.Headers.Add("Authorization", "Bearer " + token);
        }
        HttpWebResponse response;
        try {
            response = (HttpWebResponse)request.GetResponse();
        } catch (WebException e) {
            response = (HttpWebResponse)e.Response;
            if (response == null) {
                content = "HTTP请求失败";
                return false;
            }
        }
        var responseStream = response.GetResponseStream();
        content = string.Empty;
        using (var reader = new System.IO.StreamReader(responseStream, Encoding.UTF8)) {
            content = reader.ReadToEnd();
        }
        responseStream.Close();
        // Only exactly 200 counts as success; any other status returns false, even after the body
        // was read.
        if (response.StatusCode == HttpStatusCode.OK) {
            return true;
        }
        else {
            try {
                // Content ends as the code of the last error, so a body whose error codes are "a"
                // then "b" yields "b". A non-JSON or null result throws and falls to the fixed
                // failure text.
                foreach (var error in JsonConvert.DeserializeObject<HttpErrorResponse>(content).errors) {
                    content = error.code;
                }
            } catch (Exception) {
                content = "HTTP请求失败";
            }
            return false;
        }
    }
    /// <summary>
    /// Newtonsoft maps the JSON keys by these field names, such as order_sn and prepay_id, so
    /// renaming a field stops it from being filled.
    /// </summary>
    public class OrderResponse {
        public class Data {
            public string type;
            public string id;
            public Attribute attributes;
        }

        public class Attribute {
            public string order_sn;
            public int amount;
            public byte status;
            public byte game_status;
            public byte item_id;

            public string prepay_id;

            public string package;
            public string noncestr;
            public string timestamp;

            public string sign;
        }
        public Data data;
    }
}
