/*
 * View model for the login screen: its properties hold the username, password, privacy acceptance,
 * WeChat-button visibility and test mode, and each setter goes through SetProperty so bound UI
 * sees changes. Account login posts the credentials and quick game sends device details over HTTP.
 * In both, the reply is parsed as a DiscuzLoginResponse, handed to the home view model, Level1_IPL
 * is told of the login and this view hides. TapTap and WeChat login are passed to other
 * components. Privacy acceptance is stored in PlayerPrefs and gates registration.
 */
using Components.IPL.Scripts;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using Peppermint.DataBinding;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 视图类, 包含状态及事件处理
/// </summary>
public class 视图_用户登录 : BaseViewModel<视图_用户登录>
{
    /// <summary>
    /// Starts true, but OnShowStart replaces it with the saved "Accept" preference each time the
    /// view shows.
    /// </summary>
    private bool _accept = true;
    /// <summary>
    /// Stage counters for the hidden sequence in 点击测试按钮; nothing in this class resets them.
    /// </summary>
    private int testB1 = 0;
    private int testB2 = 0;
    private int testB3 = 0;
    private int testB4 = 0;

    /// <summary>
    /// Static, so it outlives this view; only the quick-game success path and aro set it true.
    /// </summary>
    public static bool EnableFastGame = false;

    #region Methods


    AndroidJavaObject jo;
    protected override void OnStart(){}

    protected override void OnShowStart()
    {
        ShowWxButton = false;
        ShowWxButton = true;
        // The command is rebuilt on every show, and the bound toggle runs OnClickToggleCommand.
        TogglePrivate = new DelegateCommand(OnClickToggleCommand, null);

        // Only a stored 1 counts as accepted; a missing key reads as 0, so the first launch shows
        // the box unchecked.
        if (PlayerPrefs.GetInt("Accept", 0) == 1)
        {
            Accept = true;
            return;
        }
        Accept = false;
    }

    private void OnClickToggleCommand()
    {
        // The property is flipped first and the new value saved, so the preference always matches
        // what is shown.
        Accept = !Accept;
        if (Accept)
        {
            PlayerPrefs.SetInt("Accept", 1);
        } else
        {
            PlayerPrefs.SetInt("Accept", 0);
        }
    }

    protected override void OnShowFinished()
    {
    }

    protected override void OnHideStart(){}

    protected override void OnHideFinished(){}

    public static void Show()
    {
        Instance.View.Show(true);
    }

    /// <summary>
    /// A stage counts presses only once the one before it has reached 5. For example, pressing "1"
    /// five times, then "2", "3" and "4" five times each turns on TestMode; a "2" pressed before
    /// "1" reaches 5 is ignored.
    /// </summary>
    public void 点击测试按钮(string n)
    {
        if (n == "1")
        {
            testB1++;
            if (testB1 >= 5)
            {
                TopMessageViewModel.Show("春眠不觉晓");
            }
        }

        if (n=="2" && testB1 >= 5)
        {
            testB2++;
            if (testB2 >= 5)
            {
                TopMessageViewModel.Show("处处闻啼鸟");
            }
        }

        if (n=="3" && testB2 >= 5)
        {
            testB3++;
            if (testB3 >= 5)
            {
                TopMessageViewModel.Show("夜来风雨声");
            }
        }

        if (n=="4" && testB3 >= 5)
        {
            testB4++;
            if (testB4 >= 5)
            {
                TopMessageViewModel.Show("花落知多少");
            }
        }

        if (testB4 >= 5)
        {
            TestMode = true;
        }
    }

    public void 点击账号登录按钮()
    {
        // This logs the saved UserId (0 if none is stored), not the username being sent.
        Debug.LogFormat("开始登录了 {0}", PlayerPrefs.GetInt("UserId"));

        var par = new Dictionary<string, string>();
        par.Add("username", Username);
        par.Add("password", Password);

        // The reply is parsed, the home view gets the user, Level1_IPL is notified, then this view
        // hides.
        StartCoroutine(NetworkFactory.SendHttpPost("loginV2", "登录失败,请检查用户名和密码", par, (str) =>
            {
                var user = JsonConvert.DeserializeObject<DiscuzLoginResponse>(str);
                BaseViewModel<视图_主页默认界面>.Instance.OnUserLoginSuccess(user);
                Level1_IPL.Instance.OnUserLogin();
                View.Hide(true);
            }));
    }

    public void 快速游戏()
    {
        // The query joins the device's unique id, channel, version string and OS type directly
        // into the path.
        StartCoroutine(NetworkFactory.SendHttpGet("fast/create?deviceId="+SystemInfo.deviceUniqueIdentifier
            +"&channel="+GameManager.Instance.LocalSettings.ChannelType + "&version="+GameManager.Instance.LocalSettings.ToVersionString()
            + "&os=" + GameManager.GetOsType(),
            "快速创建角色失败,请稍后再试", (str) =>
            {
                var user = JsonConvert.DeserializeObject<DiscuzLoginResponse>(str);
                BaseViewModel<视图_主页默认界面>.Instance.OnUserLoginSuccess(user);
                Level1_IPL.Instance.OnUserLogin();
                View.Hide(true);
                EnableFastGame = true;
            }));
    }

    public void TapTap登录()
    {
        TaptapManager.Instance.StartLoginAsync();
    }

    public void 点击微信登录按钮()
    {
        Debug.LogFormat("点击了微信登录");
        // The using block disposes the Java object after the call, though the jo field keeps the
        // reference.
        using (jo = new AndroidJavaObject("com.dalravan.game.pay.LoginMainActivity"))
        {
            jo.Call("WeixinLogin");
        }
    }

    public void 点击注册按钮()
    {
        // Registration stays blocked until the privacy agreement is accepted; a message is shown
        // instead.
        if (!Accept)
        {
            Components.IPL.Scripts.TopMessageViewModel.Show("请确认阅读并同意隐私协议");
            return;
        }

        GraphNodeLoader.LoadNode("Level1", "用户注册");
    }

    public void SendIOSWxLogin()
    {
    }

    /// <summary>
    /// Performs the same steps as the quick-game success callback, including setting
    /// EnableFastGame.
    /// </summary>
    private void aro(string str)
    {
        var user = JsonConvert.DeserializeObject<DiscuzLoginResponse>(str);
        BaseViewModel<视图_主页默认界面>.Instance.OnUserLoginSuccess(user);
        Components.IPL.Scripts.Level1_IPL.Instance.OnUserLogin();
        View.Hide(true);
        EnableFastGame = true;
    }

    protected bool _showWxButton = false;

    public bool ShowWxButton
    {
        get { return _showWxButton; }
        set { this.SetProperty(ref this._showWxButton, value, "ShowWxButton"); }
    }
    private String _username = "";

    public String Username
    {
        get { return _username; }
        set { this.SetProperty(ref this._username, value, "Username"); }
    }

    private String _password = "";

    public bool Accept
    {
        get { return _accept; }
        set { this.SetProperty(ref this._accept, value, "Accept"); }
    }

    public String Password
    {
        get { return _password; }
        set { this.SetProperty(ref this._password, value, "Password"); }
    }

    private ICommand _togglePrivate = null;

    public ICommand TogglePrivate
    {
        get { return _togglePrivate; }
        set { this.SetProperty(ref this._togglePrivate, value, "TogglePrivate"); }
    }

    private bool _testMode = false;

    public bool TestMode
    {
        get { return _testMode; }
        set { this.SetProperty(ref this._testMode, value, "TestMode"); }
    }

    #endregion
}
