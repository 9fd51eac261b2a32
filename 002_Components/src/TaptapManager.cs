/*
 * Singleton MonoBehaviour that connects the TapTap SDK to the game. Start initialises login,
 * moments, TapDB analytics and the anti-addiction kit, then starts a badge-polling coroutine and
 * tries to load an existing profile. Server sub-events registered in OnEnable drive the handlers,
 * which open or close moment pages, open reviews, and start login or account binding. Login and
 * bind first get a TapTap access token, then a coroutine sends its accessToken and macKey to the
 * game's API server, and a failed request calls Logout. The static TapProfile is shared state:
 * Unionid, CountDown and 验证防沉迷 read it, and Logout clears it together with IsChinaVerify.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Components.IPL.Scripts;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using Plugins.AntiAddictionUIKit;
using TapTap.Common;
using TapTap.Login;
using TapTap.Moment;
using TapTap.TapDB;
using UnityEngine;
using UnityEngine.Networking;
using Button = UnityEngine.UI.Button;


public class TaptapManager : MonoBehaviour {
    public static TaptapManager Instance;

    public string AppId;

    public string ClientId;

    public LocalGameSettings LocalSettings;
    /// <summary>
    /// Null until FetchProfile succeeds and reset to null by Logout; CountDown checks it to decide
    /// whether notification fetches are made.
    /// </summary>
    public static Profile TapProfile;

    /// <summary>
    /// Set to true only when the anti-addiction callback reports code 500, and cleared by Logout.
    /// </summary>
    public static bool IsChinaVerify;

    /// <summary>
    /// Returns an empty string instead of throwing when no profile is loaded.
    /// </summary>
    public static string Unionid {
        get { return TapProfile == null ? "" : TapProfile.unionid; }
    }

    /// <summary>
    /// Passed to AntiAddictionUIKit.Init as its switch-account flag.
    /// </summary>
    public bool showSwitchAccount = false;

    /// <summary>
    /// Only the first instance survives; later copies destroy their own GameObject, so Instance
    /// stays bound to the persistent one.
    /// </summary>
    void Awake() {
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else {
            Destroy(gameObject);
        }
    }

    void Start() {
        TapLogin.Init(ClientId);
        TapMoment.Init(ClientId);
        // Reports the version string from LocalSettings, so LocalSettings must be assigned before
        // Start runs.
        TapDB.Init(ClientId, "taptap", LocalSettings.ToVersionString(), true);
        TapDB.AdvertiserIDCollectionEnabled(false);
        // The polling coroutine starts before the moment callback is set, and its first fetch
        // waits five seconds.
        StartCoroutine(CountDown());
        TapMoment.SetCallback((code, msg) => {
            Debug.Log(code + "---" + msg);
            // These four codes are forwarded to the server as TapOpenMoment operation events; any
            // other code is only logged, apart from 20000, which is handled below.
            switch (code) {
                // Moment页面请求成功
                case 10000:
                // Moment页面请求失败
                case 30000:
                // Moment页面展示
                case 30100:
                // Moment页面异常退出
                case 70000:
                    NetworkFactory.SendOperationEvent(OperationEventCode.TapOpenMoment, code, msg);
                    break;
            }

            // For 20000, msg carries the count as text: "0" clears the dock badge and returns,
            // while any other value turns the badge on and shows msg as its number.
            if (code == 20000) //动态接口
            {
                if (msg == "0") //动态提示条件未满足
                {
                    视图_Dock.Instance.内嵌动态红点   = false;
                    return;
                }

                视图_Dock.Instance.内嵌动态红点 = true;
                视图_Dock.Instance.内嵌动态数量 = msg;
            }
        });

        // useTimeLimit and usePaymentLimit are read by value here, so changing them after Start
        // does not affect this initialisation.
        AntiAddictionUIKit.Init(ClientId, useTimeLimit, usePaymentLimit, showSwitchAccount, antiAddictionCallbackData => {
            int code = antiAddictionCallbackData.code;
            string extras = antiAddictionCallbackData.extras;
            Debug.LogFormat("TapTap*******************TapTap AntiAddictionUIKit callback,code=" + code);

            if (code == 500) //玩家已经进行实名认证，且在可游戏时间段
            {
                IsChinaVerify = true;
                //玩家登录后，根据此返回码判断玩家是否可以游戏
                Debug.Log("TapTap*******************TapTap 玩家登录后判断当前玩家可以进行游戏");
                // In this file EnterGame is called only from here, after the kit reports code 500.
                视图_主页默认界面.Instance.EnterGame();
            }

            if (code == 1030) {
                //未成年用户，且不在可游戏时间段
                TopMessageViewModel.Show("未成年玩家当前无法进行游戏");
            }
        }, exception => { });

        // Not awaited, so Start returns while the profile request is still running.
        SyncProfile();
    }

    /// <summary>
    /// Exceptions are caught and logged, so callers never see one; on failure the assignment is
    /// skipped and TapProfile keeps its previous value.
    /// </summary>
    private async Task SyncProfile() {
        Debug.LogFormat("TapTap*******************TapTap sync profile");
        try {
            TapProfile = await TapLogin.FetchProfile();
            Debug.LogFormat("TapTap*******************TapTap 用户已经登录。" + TapProfile.unionid);
        }
        catch (Exception e) {
            Debug.LogFormat("taptap未登录");
        }
    }

    /// <summary>
    /// Refreshes the profile, then starts the anti-addiction kit with the unionid and the access
    /// token serialised to JSON; unlike SyncProfile, a FetchProfile failure propagates to the
    /// caller.
    /// </summary>
    public  async Task 验证防沉迷() {
        TapProfile = await TapLogin.FetchProfile();

        bool verify = true;
        // Read after the refresh, so it reflects the profile just fetched.
        string unionid = Unionid;
        string accessToken = JsonUtility.ToJson(TapLogin.GetAccessToken());
        Debug.LogFormat("TapTap*******************TapTap 验证防沉迷 未实名认证，开始认证");
        Debug.LogFormat("TaptapManager.Unionid=" + Unionid);
        AntiAddictionUIKit.Startup(verify, unionid, accessToken);
    }

    /// <summary>
    /// Each registration is undone in OnDisable with the same delegate, so the handlers are live
    /// only while the component is enabled.
    /// </summary>
    void OnEnable() {
        NetworkFactory.AddSubEventListener(SubEventCode.TapOpenMoment, OnTap_打开动态);
        NetworkFactory.AddSubEventListener(SubEventCode.TapOpenSceneId, OnTap_打开场景入口);
        NetworkFactory.AddSubEventListener(SubEventCode.TapOpenComment, OnTap_打开评论);
        NetworkFactory.AddSubEventListener(SubEventCode.TapLogin, OnTap_登录);
        NetworkFactory.AddSubEventListener(SubEventCode.TapBind, OnTap_绑定);
        NetworkFactory.AddSubEventListener(SubEventCode.TapCloseMoment, OnTap_关闭动态);
    }

    void OnDisable() {
        NetworkFactory.RemoveSubEventListener(SubEventCode.TapOpenMoment, OnTap_打开动态);
        NetworkFactory.RemoveSubEventListener(SubEventCode.TapOpenSceneId, OnTap_打开场景入口);
        NetworkFactory.RemoveSubEventListener(SubEventCode.TapOpenComment, OnTap_打开评论);
        NetworkFactory.RemoveSubEventListener(SubEventCode.TapLogin, OnTap_登录);
        NetworkFactory.RemoveSubEventListener(SubEventCode.TapBind, OnTap_绑定);
        NetworkFactory.RemoveSubEventListener(SubEventCode.TapCloseMoment, OnTap_关闭动态);
    }

    private void OnTap_关闭动态(EventData response) {
        // Parameter 1 is the url and parameter 2 the title; if either is missing or empty, the
        // parameterless Close is used.
        GameUtils.TryReadDic(response.Parameters, 1, out string url);
        GameUtils.TryReadDic(response.Parameters, 2, out string title);
        if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(title)) {
            TapMoment.Close();
        }
        else {
            TapMoment.Close(url, title);
        }
    }

    private void OnTap_绑定(EventData response) {
        // Parameter 1 carries the force flag that is passed through to the bind request.
        GameUtils.TryReadDic(response.Parameters, 1, out bool force);
        StartBindAsync(force);
    }

    private void OnTap_登录(EventData response) {
        Instance.StartLoginAsync();
    }

    private void OnTap_打开评论(EventData response) {
        LoadReview();
    }

    private void OnTap_打开场景入口(EventData response) {
        GameUtils.TryReadDic(response.Parameters, 1, out string sceneId);
        LoadTapSceneById(sceneId);
    }

    private void OnTap_打开动态(EventData response) {
        TapMoment.Open((Orientation) (-1));
        // Opening the moment page clears the dock badge and resets its count to "0".
        视图_Dock.Instance.内嵌动态红点= false;
        视图_Dock.Instance.内嵌动态数量 = "0";
    }

    /// <summary>
    /// Login returns the token, and the profile is fetched before the server call; the token's
    /// accessToken and macKey become PostLogin's code and key. Any exception, including cancel code
    /// 80002, which is logged separately, ends the method without contacting the server.
    /// </summary>
    public async Task StartLoginAsync() {
        try {
            Debug.LogFormat("------------------------开始登录");
            var accessToken = await TapLogin.Login();
            TapProfile = await TapLogin.FetchProfile();
            Debug.LogFormat("------------------------登录完成");
            Debug.Log("DevUser 登录成功");
            StartCoroutine(PostLogin(accessToken.accessToken, accessToken.macKey));
        }
        catch (Exception e) {
            Debug.LogFormat("------------------------登录失败");
            if (e is TapException ex) {
                Debug.Log($"encounter exception:{ex.code} message:{ex.message}");
                if (ex.code == 80002) {
                    Debug.Log("登录取消");
                }
            }
            return;
        }
        Debug.LogFormat("------------------------登录那啥");
    }


    /// <summary>
    /// 铁粉登录
    /// </summary>
    /// <param name="code"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    private IEnumerator PostLogin(string code, string key) {
        // The query string is built by concatenating ApiServer, code, key and ClientId.
        var webRequest = UnityWebRequest.Get(GameManager.Settings.ApiServer + "/oauth/taptap/user?code=" + code + "&key=" + key + "&client_id=" + ClientId);
        webRequest.SetRequestHeader("Accept", "application/json");
        yield return webRequest.SendWebRequest();
        // On success the login view hides and the body is parsed as DiscuzLoginResponse for the
        // main page; on failure the TapTap session is logged out.
        NetworkFactory.PostRequest(webRequest, "TapTap登录失败", message => {
            视图_用户登录.Instance.View.Hide(true);
            var data = JsonConvert.DeserializeObject<DiscuzLoginResponse>(message);
            视图_主页默认界面.Instance.OnUserLoginSuccess(data);
        }, errorMessage => {
            Instance.Logout();
        });
    }

    /// <summary>
    /// Unlike StartLoginAsync, no profile is fetched first; the profile refresh happens only after
    /// the server replies with the success text.
    /// </summary>
    public async Task StartBindAsync(bool force) {
        try {
            var accessToken = await TapLogin.Login();
            Debug.Log("DevUser 登录成功");
            StartCoroutine(TryPostBind(accessToken.accessToken, accessToken.macKey, force));
        }
        catch (Exception e) {
            if (e is TapException ex) {
                Debug.Log($"encounter exception:{ex.code} message:{ex.message}");
                if (ex.code == 80002) {
                    Debug.Log("登录取消");
                }
            }
        }
    }

    private IEnumerator TryPostBind(string code, string key, bool force) {
        // force is appended through bool-to-string conversion, giving "True" or "False".
        var webRequest = UnityWebRequest.Get(GameManager.Settings.ApiServer + "/oauth/taptap/user/bind?code=" + code + "&key=" + key + "&client_id=" + ClientId+"&force="+force);
        // The game session token saved in PlayerPrefs under "Token" is sent as a bearer header; an
        // unset key yields an empty string.
        var token = PlayerPrefs.GetString("Token");
        webRequest.SetRequestHeader("Authorization", "Bearer " + token);
        webRequest.SetRequestHeader("Accept", "application/json");
        yield return webRequest.SendWebRequest();
        NetworkFactory.PostRequest(webRequest, "TapTap绑定失败", str => {
            // Success is detected by an exact match of the body with "绑定成功", and any other body
            // logs out; in both cases the body is shown to the player.
            if (str != "绑定成功") {
                Instance.Logout();
            }else{
                SyncProfile();
            }

            Debug.LogFormat("绑定结果="+str);
            TopMessageViewModel.Show(str);
        }, errorMessage => {
            Instance.Logout();
        });
    }

    /// <summary>
    /// Clears the SDK login, cached profile, verification flag and anti-addiction session together,
    /// so Unionid returns empty afterwards.
    /// </summary>
    public void Logout() {
        TapLogin.Logout();
        TapProfile = null;
        Debug.LogFormat("TapTap*******************TapTap Logout");
        IsChinaVerify = false;
        AntiAddictionUIKit.Logout();
    }

    //倒计时徽章
    private IEnumerator CountDown() {
        yield return new WaitForSeconds(5);
        if (TapProfile != null) {
            TapMoment.FetchNotification();
        }
        else {
            if (视图_Dock.Instance != null) {
                视图_Dock.Instance.内嵌动态红点 = true;
                视图_Dock.Instance.内嵌动态数量 = "1";
            }
        }

        while (true) {
            if (TapProfile != null) {
                TapMoment.FetchNotification();
            }

            yield return new WaitForSeconds(60); // 60 s
        }
    }

    public void LoadTapSceneById(string sceneId) {
        // The scene id goes under the shortcut key, so DirectlyOpen opens that shortcut page.
        var extras = new System.Collections.Generic.Dictionary<string, System.Object> {
            {
                TapMomentConstants.TapMomentPageShortCutKey, sceneId
            }
        };
        TapMoment.DirectlyOpen((Orientation) (-1), TapMomentConstants.TapMomentPageShortCut, extras);
    }

    public void LoadReview() {
        // A false openSuccess is silently ignored.
        TapCommon.OpenReviewInTapTap(AppId, openSuccess => {
            if (openSuccess) {
                Debug.Log("打开游戏评论区成功");
            }
        });
    }

    private void OnDestroy() {
        StopAllCoroutines();
    }

    public bool useTimeLimit = true; //使用时长限制 - 属于必要参数，开发者如果需要防沉迷合规，必须接入 
    public bool usePaymentLimit = true; //使用内购限制 - 属于必要参数，开发者如果需要防沉迷合规，必须接入 
}
