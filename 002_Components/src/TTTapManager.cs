/*
 * Singleton component that starts the TapTap SDK, checks the app version and the saved login, and
 * handles login, logout, achievements, reviews, updates and screenshot sharing. Results are pushed
 * into TTGameManager: login state through IsLogin and OnUserReady, the update prompt through
 * ShowUpdate, and the share text from its static score and rank. The union id from the fetched
 * profile is stored in PangleManager.PlayerId, which TTGameManager puts into its ad-server URLs.
 * Scores are written to four leaderboard statistics, and the ranking is reloaded after each write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ByteDance.Union;
using LeanCloud.Storage;
using TapTap.Achievement;
using TapTap.Bootstrap;
using TapTap.Common;
using TapTap.Login;
using TapTap.Moment;
using UnityEngine;
using UnityEngine.SceneManagement;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;


public class TTTapManager: MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances destroy their own GameObject.
    /// </summary>
    public static TTTapManager Instance;
    
    # region 配置

    [Header("Stoage 的 AppId")]
    public string AppId;
 
    [Header("开发者中心->游戏服务->基础服务->Client ID")]
    public string ClientId;
    
    [Header("开发者中心->游戏服务->容量统计->版本号")]
    public int AppVersionId = 0;
    
    [Header("开发者中心->龙门吊->账号与鉴权->游客登录->Client Token")]
    public string ClientToken;

    [Header("广告服务器地址")]
    public string AdServer;

    #endregion

    /// <summary>
    /// Current signed-in user, or null when logged out; used when reading and updating the
    /// leaderboard.
    /// </summary>
    public static TDSUser User;


    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Keeps the manager alive across scene loads so Instance stays valid.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
        // Caps rendering at 30 frames per second and stops the screen from dimming while the game
        // runs.
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void Start()
    {
        // Builds the SDK config from the inspector fields; CheckUserStatus starts only after
        // TapBootstrap.Init has run.
        var config = new TapConfig.Builder();
        config.ClientID(ClientId);
        config.ClientToken(ClientToken);
        // 设备组，国内/海外
        config.ServerURL("https://YOUR_SERVER_PREFIX.cloud.tds1.tapapis.cn");
        config.RegionType(RegionType.CN);
        // SDK初始化配置，仅 2.2.0 以上版本有效，请务必正确添加，避免数据统计错误，关于各参数含义请参考集成文档
        config.TapDBConfig(true, "taptap","1.0",true);
 
        // 初始化 TapSDK
        TapBootstrap.Init(config.ConfigBuilder());
        
        CheckUserStatus();
    }

    /// <summary>
    /// 检查用户登录是否已经登录
    /// </summary>
    private async Task CheckUserStatus()
    {
        // The version check comes first: when the stored version number is greater than
        // AppVersionId, the update text is loaded before the update view is shown, e.g. stored 5
        // against AppVersionId 4 shows it. Any failure here is only logged, and the login check
        // below still runs.
        try
        {
            var query = new LCQuery<LCObject>("app_config");
            query.WhereEqualTo("key", "version");
            var v = await query.First();
            if (v != null)
            {
                if (Convert.ToInt32(v["value"]) > AppVersionId) //判断版本
                {
                    
                    await TTGameManager.Instance.获取更新提示();
                    TTGameManager.Instance.ShowUpdate = true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("获取版本配置出错:"+e.Message);
        }
        
        // With no saved user the view switches to the logged-out state; otherwise the profile's
        // union id is stored for ad requests before OnUserLogin loads the ranking, and
        // achievements are set up after a delay.
        User = await TDSUser.GetCurrent();
        if (User == null)
        {
            Debug.Log("当前未登录");
            OnUserLogout();
        }
        else
        {
            Profile profile = await TapLogin.FetchProfile();
            PangleManager.PlayerId = profile.unionid;
            Debug.Log("已登录"+profile.unionid);
            OnUserLogin();
            StartCoroutine(TryEnableAchievement());
        }
    }
    /// <summary>
    /// 开始登录
    /// </summary>
    public void 开始登录()
    {
        StartLoginAsync();
    }
    /// <summary>
    /// 退出登录
    /// </summary>
    public void 退出登录()
    {
        StartLogoutAsync();
    }
    
    /// <summary>
    /// 打开动态
    /// </summary>
    public void 打开动态()
    {
        TapMoment.Open(Orientation.PORTRAIT);
    }

    public void 打开评论()
    {
        // Opens the review page for AppId; only the success case is logged.
        TapCommon.OpenReviewInTapTap(AppId, (bool openSuccess) =>
        {
            if (openSuccess)
            {
                Debug.Log("打开游戏评论区成功");
            }
        });
    }

    public void 打开成就()
    {
        try
        {
            StartCoroutine(TryEnableAchievement());
            // The page opens at once while the registration coroutine waits a second, so setup
            // from this call lands after the page is shown.
            TapAchievement.ShowAchievementPage();
        }
        catch (Exception e)
        {
            Debug.LogFormat("打开成就出错: " + e.Message);
        }
    }

    /// <summary>
    /// Registers the callback, loads achievement data and turns on toasts only while
    /// AchievementEnabled is false; since that flag is set only on a successful init, later calls
    /// retry after a failed one.
    /// </summary>
    IEnumerator TryEnableAchievement()
    {
        yield return new WaitForSeconds(1);
        if (!AchievementCallback.AchievementEnabled)
        {
            TapAchievement.RegisterCallback(new AchievementCallback());
            TapAchievement.InitData();
            TapAchievement.SetShowToast(true);
        }
    }

    public void 跳转到更新()
    {
        // Falls back to a web page for the same AppId when the in-store update cannot open.
        TapCommon.UpdateGameAndFailToWebInTapTap(AppId,"https://www.taptap.com/app/"+AppId);
    }
    
    /// <summary>
    /// 一键发布
    /// </summary>
    public void 一键发布()
    {
        StartCoroutine(CaptureScreenshot());
    }

    /// <summary>
    /// Capturing is raised for the capture and lowered after the file is written. Waiting for the
    /// end of the frame lets the main camera be rendered into a full-screen texture, whose pixels
    /// are read while it is the active render texture; the previous active texture is then
    /// restored.
    /// </summary>
    public IEnumerator CaptureScreenshot()
    {
        TTGameManager.Instance.Capturing = true;
        yield return new WaitForEndOfFrame();
        Rect region = new Rect(0, 0, Screen.width, Screen.height);
        RenderTexture rt = new RenderTexture((int) region.width, (int) region.height, 24);
        Texture2D tx = new Texture2D((int) region.width, (int) region.height, TextureFormat.RGB24,false);

        // 默认为MainCamera
        Camera.main.targetTexture = rt;
        Camera.main.Render();
        Camera.main.targetTexture = null;

        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = rt;
        
        tx.ReadPixels(region, 0, 0);
        tx.Apply();
        RenderTexture.active = previous;

        // The JPEG overwrites the same file in persistentDataPath on each share, and the post text
        // embeds MyScore and MyRank from the last ranking load.
        byte[] bytes = tx.EncodeToJPG();
 
        string filePath = Application.persistentDataPath  + Path.AltDirectorySeparatorChar + "y110share.jpg";
        Debug.LogFormat("filePath is "+filePath);
        File.WriteAllBytes(filePath, bytes);
 
        TTGameManager.Instance.Capturing = false;
        Destroy(tx);
        Destroy(rt);
        
        string content = "我在手机天梯赛中获得了"+TTGameManager.MyScore.ToString()+"分，达到了第"+TTGameManager.MyRank.ToString()+"名，有人敢和我比比吗？";
        string[] media = {filePath};
        TapMoment.Publish(Orientation.LANDSCAPE, media, content);
    }

    /// <summary>
    /// 开始登录
    /// </summary>
    public async Task StartLoginAsync()
    {
        // OnUserLogin runs before the profile is fetched, so the ranking load starts before
        // PlayerId is updated. Any exception puts the view in the logged-out state; code 80002 is
        // logged as a cancel.
        try
        {
            Debug.LogFormat("---开始");
            User = await TDSUser.LoginWithTapTap();
            Debug.LogFormat("---结束");
            OnUserLogin();
            Profile profile = await TapLogin.FetchProfile();
            PangleManager.PlayerId = profile.unionid;
            Debug.Log("已登录"+profile.unionid);
        }
        catch (Exception e)
        {
            Debug.LogFormat("---出错了:"+e.Message);
            OnUserLogout();
            TapException exception = e as TapException;
            if (exception != null)
            {
                Debug.Log(string.Format("encounter exception:{0} message:{1}", exception.code, exception.message));
                if (exception.code == 80002)
                {
                    // 用户取消登录，按常规逻辑处理
                    Debug.Log("登录取消");
                }
            }
        }
    }

    public async Task StartLogoutAsync()
    {
        // The view switches to logged-out only after the SDK logout completes.
        await TDSUser.Logout();
        OnUserLogout();
    }

    /// <summary>
    /// 更新属性
    /// </summary>
    public async Task StartUpdateStatisticsAsync(long v)
    {
        // The same value goes to the world, day, week and month statistics, e.g. v = 1000 sets
        // 1000.0 for each key; the false argument is passed unchanged to UpdateStatistics.
        var dict = new Dictionary<string, double>();
        dict.Add("world",  v);
        dict.Add("world_day", v);
        dict.Add("world_week", v);
        dict.Add("world_month", v);
        try
        {
            // After a successful write the ranking is reloaded so MyScore and MyRank reflect the
            // update.
            await LCLeaderboard.UpdateStatistics(User, dict, false);
            await TTGameManager.Instance.获取排行榜数据();
        }
        catch (Exception e)
        {
            Debug.LogFormat("更新失败:"+e.Message);
        }
        // Shown whether or not the write succeeded, since the catch only logs.
        Components.CommonUi.Scripts.视图_礼物提示框.Instance.Show("恭喜","手机战力+"+v.ToString());
    }

    private void OnUserLogin()
    {
        TTGameManager.Instance.IsLogin = true;
        TTGameManager.Instance.OnUserReady();
    }
    
    private void OnUserLogout()
    {
        TTGameManager.Instance.IsLogin = false;
    }
    
    private class AchievementCallback : IAchievementCallback
    {
        /// <summary>
        /// Static so it outlives any one callback object; set only on a successful SDK init.
        /// </summary>
        public static bool AchievementEnabled;
 
        public void OnAchievementSDKInitSuccess()
        {
            Debug.LogFormat("成就SDK 初始化成功");
            AchievementEnabled = true;
        }
 
        /*
        * 当成就 SDK 初始化失败时会触发该方法
        */
        public void OnAchievementSDKInitFail(TapError errorCode)
        {
            if (errorCode != null)
            {
                Debug.LogFormat("成就SDK 初始化失败:" + errorCode.ToString());
            }
        }
 
        /*
        * 当成就状态更新时会此触发方法
        */
        public void OnAchievementStatusUpdate(TapAchievementBean bean, TapError errorCode)
        {
            // Update results are only logged; the error is checked before the bean.
            if (errorCode != null)
            {
                Debug.LogFormat("成就状态更新失败");
                return;
            }
 
            if (bean != null)
            {
                Debug.LogFormat("成就状态更新更新");
                return;
            }
        }
    }
}
