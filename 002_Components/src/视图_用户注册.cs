/*
 * Handles phone sign-up with an SMS code over HTTP. Requesting a code starts a 60-second button
 * lockout and posts the number to sms/send. Pressing register posts the number and code to
 * sms/verify, then hands the parsed login response to the main page and hides this view. Cancel
 * goes back to the login view.
 */
using System.Collections.Generic;
using System.Collections;
using TapTap.Login;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using TapTap.Common;
using TapTap.Moment;
using Doozy.Engine.UI;
using TapTap.Bootstrap.Internal;
using Peppermint.DataBinding;
using Components.IPL.Scripts;

public class 视图_用户注册 : BaseViewModel<视图_用户注册>
{
    private byte _remainSecond;//剩余获取验证码时间

    public Button PhoneCodeButton;

    public Text PhoneCodeText;

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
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


    public void 点击注册按钮()
    {
        Debug.LogFormat("Application.platform" + Application.platform);
        Debug.LogFormat("开始注册登录了:{0}", Phone);
        Dictionary<string, string> keyValues = new Dictionary<string, string>();
        keyValues.Add("mobile", Phone);
        keyValues.Add("code", PhoneCode);
        // register is set to "1" and type to "login", so one request both creates the account and
        // signs in with the SMS code.
        keyValues.Add("register", "1");
        keyValues.Add("type", "login");
        keyValues.Add("register_reason", "APP注册_" + Application.platform);

        StartCoroutine(NetworkFactory.SendHttpPost("sms/verify", "注册失败", keyValues, delegate (string str)
        {
            // The reply is parsed as a login response and handed to the main page before this view
            // hides, so the signed-in flow continues there.
            var profile = Newtonsoft.Json.JsonConvert.DeserializeObject<Hope.Common.Protocol.DiscuzLoginResponse>(str);
            Debug.LogFormat("注册登录成功，你的ID是 " + profile.data.id);
            视图_主页默认界面.Instance.OnUserLoginSuccess(profile);
            this.View.Hide(true);
        }));
    }

    public void 点击获取验证码()
    {
        Debug.LogFormat("获取验证码");
        Dictionary<string, string> keyValues = new Dictionary<string, string>();
        keyValues.Add("mobile", Phone);
        keyValues.Add("type", "login");
        // The toast and the countdown start before the request is sent, not when it succeeds, and
        // the reply body is ignored.
        _remainSecond = 60;
        StartCoroutine(CountDown());
        TopMessageViewModel.Show("验证码发送成功，请查收");

        StartCoroutine(NetworkFactory.SendHttpPost("sms/send", "获取验证码失败", keyValues, delegate (string str)
        {
            return;
        }));
    }

    /// <summary>
    /// Each run decrements first. Starting from 60, the button shows 59 at once and then counts
    /// down once per second through a fresh coroutine. It is re-enabled with its label restored
    /// when the value reaches 0, about 59 seconds later.
    /// </summary>
    IEnumerator CountDown()
    {
        _remainSecond--;
        if (_remainSecond <= 0)
        {
            PhoneCodeButton.interactable = true;
            PhoneCodeText.text = "获取验证码";
            yield break;

        }
        else
        {
            PhoneCodeButton.interactable = false;
            PhoneCodeText.text = _remainSecond.ToString() + "秒后重发";
        }

        yield return new WaitForSeconds(1);

        StartCoroutine(CountDown());
    }

    public void 点击取消按钮()
    {
        // Opens the login view before hiding this one, so one of the two screens stays visible.
        视图_用户登录.Show();
        this.View.Hide(true);
    }

    public static void Show()
    {
        Instance.View.Show(true);
    }

    public string Phone
    {
        get => _phone;
        set => this.SetProperty(ref _phone, value);
    }
    public string Password
    {
        get => _password;
        set => this.SetProperty(ref _password, value);
    }

    public string Password2
    {
        get => _password2;
        set => this.SetProperty(ref _password2, value);
    }

    public string PhoneCode
    {
        get => _phoneCode;
        set => this.SetProperty(ref _phoneCode, value);
    }

    private string _phone;
    private string _password;
    private string _password2;
    private string _phoneCode;
}
