/*
 * Keeps a single persistent GameManager that connects the server's replies to the client's login
 * flow. When a connection is made, OnConnected sends an Auth request built from the PlayerPrefs
 * credentials and LocalSettings versions. OnAuthResponse records the server and payment flags,
 * then picks a player and calls EnterGame. OnEnterGame then switches to a cross server, sends the
 * user to character creation, or loads the level scene. Other server events open UI graphs and
 * views, open links through Android helpers, and reset the static DisconnectReason. Most of this
 * state is static and shared between these handlers and GoHome.
 */
using System;
using Doozy.Engine;
using Doozy.Engine.UI;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MoreMountains.Tools;
using Newtonsoft.Json;
using Plugins.AntiAddictionUIKit;
using TapTap.Common;
using TapTap.TapDB;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Object = System.Object;
using TapTap.Login;
using TapTap.Bootstrap;
using Components.IPL.Scripts;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake, and kept for the rest of the run.
    /// </summary>
    public static GameManager Instance = null!;

    /// <summary>
    /// IsInLevel compares the active scene against this static name, while OnEnterGame uses
    /// Settings.LevelSceneName, so the two must match for both checks to agree.
    /// </summary>
    public static string LevelSceneName = "Level3";

    public static string HomeSceneName = "HomeScene";

    public static string 颜色_0转 = "#00FF06";

    public static string 颜色_1转 = "#D18500";

    public static string 颜色_2转 = "#00FFFC";

    public static List<String> AddressKeyList = new List<String>();

    public static String DefaultModelName = "士兵系列/三国大刀兵2.prefab";

    public static string ConfigKey = "111111";

    public static float MmoZOrder = 50f;

    public static CharacterObject CharacterMeta;

    public static bool IsInCopy;

    /// <summary>
    /// OnEnterGame reads scene names from this, so it must be assigned before an EnterGame reply
    /// arrives.
    /// </summary>
    public static GameSettings Settings = null!;

    /// <summary>
    /// Provides every version and channel value sent in the Auth request, so it must be set before
    /// OnConnected runs.
    /// </summary>
    public LocalGameSettings LocalSettings = null!;

    public string LastChannelVersion;

    public static ModelObject ModelMeta = null!;

    public static PublishType ServerType;

    public static bool CanPay;

    public static bool CanTrade;

    public static bool GlobalServer;

    /// <summary>
    /// The server currently in use; after a cross-server switch it holds the cross server, while
    /// OriginalServerId keeps the home one.
    /// </summary>
    public static int ServerId;

    public static string ServerName = null!;

    public static int OriginalServerId;

    public static string OriginalServerName = null!;

    /// <summary>
    /// Set to 进入跨服 before a cross-server disconnect, reset to 未知原因 by a successful EnterGame or by
    /// the 重置断开原因 event, and read by GoHome to decide whether to reload scene 0.
    /// </summary>
    public static ClientDisconnectReason DisconnectReason = ClientDisconnectReason.未知原因;

    public Color 魏国颜色;

    public Color 蜀国颜色;

    public Color 吴国颜色;

    public Color 群雄颜色;

    public enum ClientDisconnectReason : byte
    {
        未知原因,
        被其他人顶号,
        主动退出,
        进入跨服,
        返回本服,

        /// <summary>
        /// 断开连接 is a disconnect the client did not ask for, so it shares 未知原因, the reason left in
        /// place when nothing else was set.
        /// </summary>
        断开连接 = 未知原因
    }

    /// <summary>
    /// A missing key reads as 0, so the flag is off unless some nonzero value was stored.
    /// </summary>
    public static bool AdminModel
    {
        get
        {
            if (PlayerPrefs.GetInt("AdminModel") == 0)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Both values are read from PlayerPrefs on every access, so a fresh install with no stored
    /// keys reports false.
    /// </summary>
    public static bool IsLogin
    {
        get { return UserId > 0 && !string.IsNullOrEmpty(Token); }
    }

    public static int UserId
    {
        get { return PlayerPrefs.GetInt("UserId"); }
    }

    public static string Token
    {
        get { return PlayerPrefs.GetString("Token"); }
    }

    public static bool IsGameManager
    {
        get
        {
            // True only for the exact value 1, which OnEnterGame writes from the server's isGm
            // field.
            if (PlayerPrefs.GetInt("GameManager") == 1)
            {
                return true;
            }

            return false;
        }
    }

    public static bool IsGameTester
    {
        get
        {
            if (PlayerPrefs.GetInt("GameTester") == 1)
            {
                return true;
            }

            return false;
        }
    }

    void Awake()
    {
        Application.targetFrameRate = 30;

        // A second GameManager, for example one in a scene that is loaded again, destroys its own
        // object, so the first instance stays the only one.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Every listener added here has a matching removal in OnDestroy; when adding or removing a
        // handler, change both lists together.
        NetworkFactory.AddResponseListener(OperationCode.Auth, OnAuthResponse);
        NetworkFactory.AddResponseListener(OperationCode.EnterGame, OnEnterGame);
        NetworkFactory.AddResponseListener(OperationCode.CreatePlayer, OnCreatePlayerResponse);
        NetworkFactory.AddEventListener(EventCode.OpenUiNode, OnOpenUiNode);
        NetworkFactory.AddSubEventListener(SubEventCode.UI_打开视图, Ui_打开视图);
        NetworkFactory.AddSubEventListener(SubEventCode.界面_关闭全部, On界面_关闭全部);
        NetworkFactory.AddSubEventListener(SubEventCode.重置断开原因, On重置断开原因);
        NetworkFactory.AddSubEventListener(SubEventCode.客户端打开浏览器ByURL, On打开浏览器);
        NetworkFactory.AddSubEventListener(SubEventCode.客户端打开浏览器淘宝, On打开淘宝);
        NetworkFactory.AddSubEventListener(SubEventCode.打开QQ群, On打开QQ群);
    }

    private void OnDestroy()
    {
        NetworkFactory.RemoveResponseListener(OperationCode.Auth, OnAuthResponse);
        NetworkFactory.RemoveResponseListener(OperationCode.EnterGame, OnEnterGame);
        NetworkFactory.RemoveResponseListener(OperationCode.CreatePlayer, OnCreatePlayerResponse);
        NetworkFactory.RemoveEventListener(EventCode.OpenUiNode, OnOpenUiNode);
        NetworkFactory.RemoveSubEventListener(SubEventCode.UI_打开视图, Ui_打开视图);
        NetworkFactory.RemoveSubEventListener(SubEventCode.界面_关闭全部, On界面_关闭全部);
        NetworkFactory.RemoveSubEventListener(SubEventCode.重置断开原因, On重置断开原因);
        NetworkFactory.RemoveSubEventListener(SubEventCode.客户端打开浏览器ByURL, On打开浏览器);
        NetworkFactory.RemoveSubEventListener(SubEventCode.客户端打开浏览器淘宝, On打开淘宝);
        NetworkFactory.RemoveSubEventListener(SubEventCode.打开QQ群, On打开QQ群);
    }

    private void On打开QQ群(EventData response)
    {
        // The group key arrives at parameter 1; if it is missing, the key passed on is null.
        response.Parameters.TryReadDic(1, out string keys);

        JoinQQGroup(keys);

        return;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
            Debug.LogFormat("游戏正在后台运行");
        else
            Debug.LogFormat("游戏正在前台运行");
    }

    private void On打开淘宝(EventData response)
    {
        response.Parameters.TryReadDic(1, out string url);

        打开淘宝(url);
    }

    private static AndroidJavaObject? jo;

    public static bool VersionValid;

    public void 打开淘宝(string url)
    {
        Debug.LogFormat($"打开淘宝:{url}");
        // Each call creates a new Java object and disposes of it when the block ends, so no Java
        // reference is kept between calls.
        using (jo = new AndroidJavaObject("com.dalravan.game.qqgroup.QQGroupActivity"))
        {
            var b = jo.Call<bool>("gotoShop", url);
            // The Java method returns false when it cannot open the target, and the user then sees
            // a message instead.
            if (!b)
                TopMessageViewModel.Show("未安装手机淘宝或者版本不支持");
        }
    }

    public void JoinQQGroup(string key)
    {
        using (jo = new AndroidJavaObject("com.dalravan.game.qqgroup.QQGroupActivity"))
        {
            var b = jo.Call<bool>("joinQQGroup", key);
            if (!b)
                TopMessageViewModel.Show("未安装手机QQ或者版本不支持\n可以手动加入QQ群:<color=blue>123456789</color>");
        }
    }

    private void On打开浏览器(EventData response)
    {
        response.Parameters.TryReadDic(1, out string url);

        Application.OpenURL(url);
    }

    private void On重置断开原因(EventData response)
    {
        DisconnectReason = ClientDisconnectReason.未知原因;
    }

    private void On界面_关闭全部(EventData response)
    {
        GraphNodeLoader.ResetAllGraph(null);
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
    }

    public void StartEnterGame()
    {
    }

    public void OnConnected()
    {
        // The argument order here must match the server's Auth parameter layout: credentials, then
        // three version numbers, then channel, publish type and OS type as bytes, then the device
        // id.
        NetworkFactory.SendOperation(OperationCode.Auth, UserId, Token, LocalSettings.AppVersion,
            LocalSettings.ClientVersion, LocalSettings.AssetVersion, (byte)LocalSettings.ChannelType,
            (byte)LocalSettings.PublishType, (byte)GetOsType(), SystemInfo.deviceUniqueIdentifier);
        Debug.LogFormat("auth with LocalSettings.ChannelType={0}",
            LocalSettings.ChannelType);
    }

    /// <summary>
    /// Returns Android unconditionally, so every Auth request reports Android.
    /// </summary>
    public static OsType GetOsType()
    {
        return OsType.Android;
    }

    public void OnAuthResponse(OperationResponse response)
    {
        // Code 108 stops here with VersionValid false and the update view shown; no player is
        // entered.
        if (response.ReturnCode == 108)
        {
            VersionValid = false;
            Debug.LogFormat("客户端版本过低");
            视图_客户端更新.Instance.Show();
            return;
        }

        VersionValid = true;

        // For code 105 the text "ban_user" is replaced by a fixed message, and any other
        // DebugMessage is shown as sent.
        if (response.ReturnCode == 105)
        {
            Debug.LogFormat("身份验证失败");

            if (response.DebugMessage == "ban_user")
            {
                TopMessageViewModel.Show("账号被禁用");
            }
            else
            {
                TopMessageViewModel.Show(response.DebugMessage);
            }

            视图_主页默认界面.Instance.OnResponseError();
            return;
        }

        // Any other failure is only logged, and no view is reset.
        if (response.ReturnCode != ReturnCode.Success)
        {
            Debug.LogFormat("认证失败,未知错误{0}", response.ReturnCode);
            return;
        }

        // Return values are ignored, so a missing key leaves its default value (null list, false,
        // 0, null string).
        response.Parameters.TryReadDic(1, out IList? players);
        response.Parameters.TryReadDic(2, out bool canPay);
        response.Parameters.TryReadDic(3, out bool canTrade);
        response.Parameters.TryReadDic(4, out string lastChannelVersion);
        response.Parameters.TryReadDic(5, out bool globalServer);
        response.Parameters.TryReadDic(6, out int currentServerId);
        response.Parameters.TryReadDic(7, out string currentServerName);

        CanPay = canPay;
        CanTrade = canTrade;
        LastChannelVersion = lastChannelVersion;
        GlobalServer = globalServer;
        ServerId = currentServerId;
        ServerName = currentServerName;

        // Home server details are recorded only when connected to a non-global server, so a later
        // cross-server Auth does not overwrite them.
        if (!GlobalServer)
        {
            OriginalServerId = currentServerId;
            OriginalServerName = currentServerName;
        }


        if (players != null)
        {
            Debug.LogFormat("身份验证成功,共找到{0}个角色", players.Count);

            视图_选择角色.Instance.LoadPlayers(players);

            // A previously chosen PlayerId wins; otherwise more than one player opens the
            // selection node, and 0 or 1 players enters with id 0.
            if (视图_选择角色.PlayerId > 0)
            {
                EnterGame(视图_选择角色.PlayerId);
            }
            else if (players.Count > 1)
            {
                GraphNodeLoader.LoadNode("Level1", "选择角色");
            }
            else
            {
                EnterGame(0);
            }

            return;
        }


        // With no player list, EnterGame is sent with the default id 0.
        EnterGame();
    }

    public void OnCreatePlayerResponse(OperationResponse resposne)
    {
        if (resposne.ReturnCode == ReturnCode.Success)
        {
            resposne.Parameters.TryReadDic(1, out Dictionary<byte, Object>? playerDic);
            PlayerEntity player = new PlayerEntity();
            // The player dictionary is deserialized into a new entity, and its PlayerId is used to
            // enter at once; a failed creation is only logged.
            NetworkDataContract<PlayerEntity>.Deserialize(playerDic, player);
            Debug.LogFormat("创建了新的角色:{0}", player.PlayerId);
            EnterGame(player.PlayerId);
        }
        else
        {
            Debug.LogFormat("... 创建失败 {0}", resposne.DebugMessage);
        }
    }

    public void EnterGame(int playerId = 0)
    {
        NetworkFactory.SendOperation(OperationCode.EnterGame, playerId);
    }

    public void OnEnterGame(OperationResponse response)
    {
        // The reason is set before Disconnect, so it is already in place when the connection
        // drops.
        if (response.ReturnCode == ReturnCode.world_swith_to_cross)
        {
            // 进入服务器
            response.Parameters.TryReadDic(1, out int crossServerId);
            response.Parameters.TryReadDic(2, out string serverName);
            // The cross server goes into ServerId, so OriginalServerId keeps the home server that
            // the Auth reply filled.
            ServerId = crossServerId;
            ServerName = serverName;
            DisconnectReason = ClientDisconnectReason.进入跨服;
            NetworkFactory.Instance.Disconnect();
            return;
        }

        // NoPlayer replaces the current scene with the character creation scene from Settings.
        if (response.ReturnCode == ReturnCode.NoPlayer)
        {
            Debug.LogFormat("还未创建角色,引导创建");
            Addressables.LoadSceneAsync(GameManager.Settings.CreateCharacterSceneName, LoadSceneMode.Single, true);
            return;
        }

        if (response.ReturnCode != ReturnCode.Success)
        {
            TopMessageViewModel.Show(response.DebugMessage);
            Debug.LogErrorFormat("进入游戏失败 : {0}", response.DebugMessage);
            视图_主页默认界面.Instance.OnResponseError();
            return;
        }

        // On success, keys 1–6 give hero id, character type, name, player id, server id and GM
        // flag; the player id, name and server are then reported to TapDB.
        response.Parameters.TryReadDic(1, out ObjectId heroId);
        response.Parameters.TryReadDic(2, out Byte characterTypeId);
        response.Parameters.TryReadDic(3, out string heroName);
        response.Parameters.TryReadDic(4, out int playerId);
        response.Parameters.TryReadDic(5, out int serverId);
        response.Parameters.TryReadDic(6, out bool isGm);

        // 向taptap上报用户信息
        TapDB.SetUser(playerId.ToString());
        TapDB.SetName(heroName);
        TapDB.SetServer("服务器" + serverId.ToString());

        Debug.LogFormat("TapTap*******************TapTap 防沉迷开始计时");
        AntiAddictionUIKit.EnterGame();

        // Saved so that IsGameManager can read it later without another server call.
        PlayerPrefs.SetInt("GameManager", isGm ? 1 : 0);

        // FirstOrDefault leaves CharacterMeta null if no meta entry has this type id.
        HeroManager.CharacterMeta =
            Hope.Common.Meta.MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == characterTypeId);
        HeroManager.Id = heroId;
        HeroManager.HeroName = heroName;
        HeroManager.PlayerId = playerId;
        HeroManager.ServerId = serverId;
        DisconnectReason = ClientDisconnectReason.未知原因;
        // The level scene is loaded only if it is not already active; otherwise only the dock's
        // server status is refreshed.
        if (SceneManager.GetActiveScene().name != Settings.LevelSceneName)
        {
            Addressables.LoadSceneAsync(GameManager.Settings.LevelSceneName, LoadSceneMode.Single, true);
        }
        else 
        { 
            视图_Dock.Instance.RefreshServerStatus();
        }
    }

    public void Logout()
    {
        NetworkFactory.SendOperation(OperationCode.Logout);
    }

    public static bool IsInLevel => SceneManager.GetActiveScene().name == LevelSceneName;

    /// <summary>
    /// Acts only in scenes named "Level2" or "Level3", where it always disconnects; it returns to
    /// build index 0 only when DisconnectReason was already 主动退出 or 被其他人顶号 before the call.
    /// </summary>
    public void GoHome()
    {
        if (SceneManager.GetActiveScene().name == "Level2" || SceneManager.GetActiveScene().name == "Level3")
        {
            NetworkFactory.Instance.Disconnect();

            if (DisconnectReason == ClientDisconnectReason.主动退出 ||
                DisconnectReason == ClientDisconnectReason.被其他人顶号)
            {
                SceneManager.LoadSceneAsync(0);
            }
        }
    }

    void OnOpenUiNode(EventData eventData)
    {
        // Keys 1 and 2 name the graph and node passed to GraphNodeLoader.
        eventData.Parameters.TryReadDic(1, out string graphName);
        eventData.Parameters.TryReadDic(2, out string nodeName);
        eventData.Parameters.TryReadDic(3, out Dictionary<byte, Object>? args);


        Debug.LogFormat("will open graph {0},node {1}", graphName, nodeName);

        GraphNodeLoader.LoadNode(graphName, nodeName);
    }

    void Ui_打开视图(EventData response)
    {
        response.Parameters.TryReadDic(1, out string category);
        response.Parameters.TryReadDic(2, out string name);

        // Every view that matches category and name is shown; if none match, nothing happens.
        var views = UIView.GetViews(category, name);
        foreach (UIView uiView in views)
        {
            uiView.Show(true);
        }
    }

    /// <summary>
    /// Maps each of the four country codes to its inspector color.
    /// </summary>
    public Color GetCountryColor(CountryTypeCode country)
    {
        if (country == CountryTypeCode.吴)
        {
            return 吴国颜色;
        }
        else if (country == CountryTypeCode.群雄)
        {
            return 群雄颜色;
        }
        else if (country == CountryTypeCode.蜀)
        {
            return 蜀国颜色;
        }
        else if (country == CountryTypeCode.魏)
        {
            return 魏国颜色;
        }

        // Any other code falls back to the 吴 color.
        return 吴国颜色;
    }
}
