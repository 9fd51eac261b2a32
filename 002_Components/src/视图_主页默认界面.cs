/*
 * Main-page view model that tracks login state, the chosen server and a few persisted switches.
 * Each time the page is shown it disconnects from any server and rebuilds the login and server
 * display from the server list, PlayerPrefs and GameManager.UserId, opening the login node when no
 * user id is known. A login response stores the id and token, then a coroutine fetches the profile
 * and caches its fields before refreshing again. EnterGame connects to the selected server and
 * locks the enter button, and OnNetworkStatusChanged or OnResponseError unlock it on failure.
 * AdminModel and Accept are mirrored into PlayerPrefs and read back on start and show.
 */
using System;
using System.Collections;
using Components.IPL.Scripts;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Protocol;
using Photon.MmoDemo.Server.Tools;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class 视图_主页默认界面 : BaseViewModel<视图_主页默认界面>
{
    private bool _isLogin;
    public bool IsLogin
    {
        get => _isLogin;
        set => SetProperty(ref _isLogin, value);
    }

    /// <summary>
    /// Only game managers can toggle admin mode; each toggle writes 1 or 0 to "AdminModel", and
    /// OnStart restores it on the next launch.
    /// </summary>
    public void OnLongClick()
    {
        if (GameManager.IsGameManager == false)
            return;
        if (AdminModel)
        {
            AdminModel = false;
            PlayerPrefs.SetInt("AdminModel", 0);
        }
        else
        {
            AdminModel = true;
            PlayerPrefs.SetInt("AdminModel", 1);
        }
    }

    public PublishType PublishType
    {
        get => GameManager.Instance.LocalSettings.PublishType;
    }
    public bool ShowPublishId
    {
        // The publish id is shown for every publish type except Wegame.
        get => GameManager.Instance.LocalSettings.PublishType != PublishType.Wegame;
    }
    public byte PublishTypeId
    {
        get => (byte)GameManager.Instance.LocalSettings.PublishType;
    }
    public ChannelType ChannelType
    {
        get => GameManager.Instance.LocalSettings.ChannelType;
    }

    public bool IsOfficial
    {
        get => GameManager.Instance.LocalSettings.ChannelType ==ChannelType.Official;
    }
    public bool EnableWechat { 
        get => GameManager.Instance.LocalSettings.EnableWechat;
    }
    private bool _showError;
    public bool ShowError
    {
        get => _showError;
        set => SetProperty(ref _showError, value);
    }
    private bool _adminModel;
    public bool AdminModel
    {
        get => _adminModel;
        set => SetProperty(ref _adminModel, value);
    }
    private int _userId;
    public int UserId
    {
        get => _userId;
        set => SetProperty(ref _userId, value);
    }
    private string _playerInfo;
    public string PlayerInfo
    {
        get => _playerInfo;
        set => SetProperty(ref _playerInfo, value);
    }

    private string _nickName;
    public string NickName
    {
        get => _nickName;
        set => SetProperty(ref _nickName, value);
    }

    private string _enterText;
    public string EnterText
    {
        get => _enterText;
        set => SetProperty(ref _enterText, value);
    }

    private string _serverName;
    public string ServerName
    {
        get => _serverName;
        set => SetProperty(ref _serverName, value);
    }

    public Button EnterGameButton;

    /// <summary>
    /// Any nonzero "AdminModel" value restores admin mode. The first-open statistics request
    /// carries the device's unique identifier, and its result callback does nothing.
    /// </summary>
    protected override void OnStart()
    {
        if (PlayerPrefs.GetInt("AdminModel", 0) == 0)
        {
            AdminModel = false;
        }
        else
        {
            AdminModel = true;
        }
        UnityEngine.Debug.LogFormat("--------****get mac address " + GetMacAddress());

        StartCoroutine(NetworkFactory.SendHttpGet("toutiao/firstopen?device_id=" + SystemInfo.deviceUniqueIdentifier, "统计出错A", result =>
        {

        }));
    }
    /// <summary>
    /// Set the first time the page is shown with a user id already known, so the announcement node
    /// opens at most once per instance.
    /// </summary>
    private bool _firstLoad;
    public string ErrorText;

    protected override void OnShowStart()
    {
        // Disconnecting first means every return to the main page starts with no server
        // connection, so EnterGame always connects fresh.
        NetworkFactory.Instance.Disconnect();
        ShowError = false;
        RefreshUserStatus();
        if (_firstLoad == false && IsLogin)
        {
            _firstLoad = true;
            GraphNodeLoader.LoadNode("Level1","公告");
        }

        if (PlayerPrefs.GetInt("Accept", 0) == 1)
        {
            Accept = true;
        }
        else
        {
            Accept = false;
        }
    }

    protected override void OnShowFinished()
    {

    }

    protected override void OnHideStart()
    {

    }

    protected override void OnHideFinished()
    {

    }
    private void OnEnable()
    {
        // Paired with the removals in OnDisable so that an inactive view receives no login or
        // network callbacks.
        LoginController.OnLoginSuccess += OnLoginSuccess;
        NetworkFactory.OnNetworkStatusChanged += OnNetworkStatusChanged;
    }

    private void OnLoginSuccess()
    {
        RefreshUserStatus();
    }


    private void OnDisable()
    {
        LoginController.OnLoginSuccess -= OnLoginSuccess;
        NetworkFactory.OnNetworkStatusChanged -= OnNetworkStatusChanged;
    }

    /// <summary>
    /// Order matters: a saved "LastServerName" overwrites the name taken from the selected server,
    /// so it wins whenever it is nonempty. With GameManager.UserId at zero or below, the login node
    /// is loaded; because OnShowStart also calls this, showing the page while logged out opens the
    /// login view.
    /// </summary>
    private void RefreshUserStatus()
    {
        if(视图_服务器列表.SelectedServer != null)
        {
            ServerName = 视图_服务器列表.SelectedServer.name;
        }
        else
        {
            ServerName = "请选择服务器";

        }
        
        EnterText = "进入\n游戏";
        NickName = PlayerPrefs.GetString("Nickname", "");
        var lastServerId = PlayerPrefs.GetString("LastServerName");
        if (string.IsNullOrEmpty(lastServerId) == false)
        {
            ServerName = lastServerId;
        }

        if (GameManager.UserId > 0)
        {
            IsLogin = true;
            UserId = GameManager.UserId;
        }
        else
        {
            IsLogin = false;
            GraphNodeLoader.LoadNode("Level1", "用户登录");

        }

    }

    /// <summary>
    /// Saves the response id as the int "UserId" and the access token as "Token", sets the
    /// analytics user, refreshes, and then starts the profile fetch with the same token. The
    /// first-login statistics call reads GameManager.UserId at the moment it is built.
    /// </summary>
    public void OnUserLoginSuccess(DiscuzLoginResponse response)
    {
        GraphNodeLoader.LoadNode("Level1", "主页默认界面");

        Debug.LogFormat("登录成功，你的ID是 " + response.data.id);

        PlayerPrefs.SetInt("UserId", Convert.ToInt32(response.data.id));

        PlayerPrefs.SetString("Token", response.data.attributes.access_token);

        TapTap.TapDB.TapDB.SetUser(response.data.id);
        RefreshUserStatus();

        StartCoroutine(GetUserInfo(response.data.attributes.access_token));

        StartCoroutine(NetworkFactory.SendHttpGet("toutiao/firstlogin?user_id=" + GameManager.UserId.ToString() + "&device_id=" + SystemInfo.deviceUniqueIdentifier, "统计出错B", result =>
        {

        }));

    }
    /// <summary>
    /// Logs each interface description. An interface described as "en0" wins at once; otherwise the
    /// first interface with a nonempty address is used. Because every interface overwrites the
    /// value, the result is the last interface's address when none is nonempty, or an empty string
    /// when there are no interfaces.
    /// </summary>
    private static string GetMacAddress()
    {
        string physicalAddress = "";
        foreach (System.Net.NetworkInformation.NetworkInterface nice in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
        {
            UnityEngine.Debug.Log(nice.Description);
            if (nice.Description == "en0")
            {
                physicalAddress = nice.GetPhysicalAddress().ToString();
                break;
            }
            else
            {
                physicalAddress = nice.GetPhysicalAddress().ToString();
                if (physicalAddress != "")
                {
                    break;
                }
            }
        }

        return physicalAddress;
    }

    /// <summary>
    /// Sends the token as a Bearer header and hands the finished request to
    /// NetworkFactory.PostRequest. On success the callback shows a welcome message and caches the
    /// name, avatar url and manager and tester flags as 1 or 0. It then refreshes, so NickName
    /// picks up the cached name.
    /// </summary>
    private IEnumerator GetUserInfo(string access_token)
    {
        UnityWebRequest webRequestUser = UnityWebRequest.Get(GameManager.Settings.ApiServer+"/userwechat");
        webRequestUser.SetRequestHeader("Authorization", "Bearer "+access_token);
        webRequestUser.SetRequestHeader("Accept", "application/json");
        yield return webRequestUser.SendWebRequest();
        NetworkFactory.PostRequest(webRequestUser, "读取用户信息失败", (str) =>
        {
            var user = WebModelConverter.ConvertToSingle<DiscuzUser>(str);
            TopMessageViewModel.Show(string.Concat("欢迎回来:" , user.username));

            PlayerPrefs.SetString("Nickname", user.username);
            PlayerPrefs.SetString("Headimgurl", user.avatarUrl);
            PlayerPrefs.SetInt("GameManager", user.game_manager? 1 :0);
            PlayerPrefs.SetInt("GameTester", user.game_tester ? 1 : 0);
            RefreshUserStatus();

        });
    }

    public void EnterGame()
    {
        // Until the anti-addiction check passes, pressing enter only starts verification.
        if (!TaptapManager.IsChinaVerify)
        {
            TaptapManager.Instance.验证防沉迷();
            return;
        }

        var selected = 视图_服务器列表.SelectedServer;
        if (selected == null)
        {
            TopMessageViewModel.Show("请先选择服务器");
            return;
        }

        // The button stays locked, showing the waiting text, until OnNetworkStatusChanged reports
        // a status other than Connected or OnResponseError resets it; a successful connection does
        // not unlock it here.
        NetworkFactory.Instance.Connect(selected.url);
        EnterText = "请稍后";
        EnterGameButton.interactable = false;
    }

    /// <summary>
    /// Writes 0 to "UserId" and deletes "Token" before refreshing, then loads the login node
    /// directly.
    /// </summary>
    public void 退出登录()
    {
        PlayerPrefs.SetInt("UserId", 0);
        PlayerPrefs.DeleteKey("Token");
        TaptapManager.Instance.Logout();
        IsLogin = false;
        RefreshUserStatus();
        TopMessageViewModel.Show("成功退出");
        GraphNodeLoader.LoadNode("Level1", "用户登录");

    }


    public void 微信登录按钮()
    {
    }

    public void RestartGame()
    {
        NetworkFactory.Instance.Disconnect();
        // Reloads build scene 0 after dropping the connection.
        SceneManager.LoadSceneAsync(0);
    }

    public void OnNetworkStatusChanged(StatusCode code)
    {
        // Every status other than Connected, including disconnects, restores the enter text and
        // unlocks the button.
        if (code == StatusCode.Connected)
        {
            Debug.LogFormat("连接成功");
        }
        else
        {
            Debug.LogFormat("连接失败:"+code.ToString());
            EnterText = "进入\n游戏";
            EnterGameButton.interactable = true;
        }
    }

    public void OnResponseError()
    {
        EnterText = "进入\n游戏";
        EnterGameButton.interactable = true;
        NetworkFactory.Instance.Disconnect();
    }

    public void 退出游戏()
    {
        Application.Quit();
    }
    private bool _isNewVersion;
    public bool IsNewVersion
    {
        get => _isNewVersion;
        set => SetProperty(ref _isNewVersion, value);
    }

    private bool _accept;
    public bool Accept {
        get => _accept;
        set => SetProperty(ref _accept ,value);
    }

    /// <summary>
    /// The new state is saved as 1 or 0 under "Accept", which OnShowStart reads back.
    /// </summary>
    public void ToggleAccept()
    {
        Accept = !Accept;
        if (Accept)
        {
            PlayerPrefs.SetInt("Accept", 1);
        }
        else
        {
            PlayerPrefs.SetInt("Accept", 0);
        }
    }

    /// <summary>
    /// Connects directly to the given url, without the verification, server selection or button
    /// locking that EnterGame performs.
    /// </summary>
    public void EnterTestServer(string url)
    {
        NetworkFactory.Instance.Connect(url);
    }
}
