/*
 * Settings view model that keeps audio toggles, volume sliders and other sliders in bindable
 * properties, stores the user's choices in PlayerPrefs and pushes volume into the audio mixer.
 * OnStart loads saved toggles, centres the volume sliders between the inspector-set bounds and
 * only then subscribes OnPropertyChanged. From then on, that handler routes slider and toggle
 * changes to SetMusicVolume, SetSoundVolume or PlayerPrefs. A coroutine advances a clock value
 * once per second, and the clock is reset from the server's time each time the view is shown. The
 * remaining methods are button targets: relogin with a scene reload, cache clearing, an update
 * check, opening reviews and native share calls.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common;
using MEC;
using MoreMountains.Feedbacks;
using Peppermint.DataBinding;
using UnityEngine;
using DateTime = System.DateTime;
using Debug = UnityEngine.Debug;
using Hope.Common.Code;

#endregion

public class 视图_系统设置 : BaseViewModel<视图_系统设置>
{
    public string ShareTitle;
    public string ShareDesc;

    /// <summary>
    /// May be left unassigned; 测试反馈 only logs in that case.
    /// </summary>
    public MMFeedbacks DamageFeedback;
    /// <summary>
    /// Reassigned on each share call and disposed by the using block that creates it.
    /// </summary>
    private static AndroidJavaObject jo;

    
    

    /// <summary>
    /// Slider bounds set in the inspector; a value at or below the minimum mutes the matching mixer
    /// channel.
    /// </summary>
    public float 最大音乐;
    public float 最小音乐;
    public float 最大音效;
    public float 最小音效;

    CoroutineHandle _coroutineHandle;
    bool _enableMusic;
    private float _musicBar;
    private float _musicMin;
    private float _musicMax;

    private ICommand _clickMusicCommand;

    bool _enableEffect;

    bool _enableSound;
    float _soundBar;
    float _soundMin;
    float _soundMax;
    ICommand _clickSoundCommand;
    ICommand _clickEffectCommand;

    private float _brightnessBar;
    private float _brightnessMin;
    private float _brightnessMax;
    private float _mmoBar;
    private float _mmoMin;
    private float _mmoMax;

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.System_Client_Disconnect_Response,
            this.On强制离线);
        NetworkFactory.AddSubEventListener(SubEventCode.System_GetServerTime_Response, this.On系统_服务器时间);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.System_Client_Disconnect_Response,
            this.On强制离线);
        NetworkFactory.RemoveSubEventListener(SubEventCode.System_GetServerTime_Response, this.On系统_服务器时间);
    }

    public void 测试反馈()
    {
        // The null-conditional call means an unassigned feedback only produces the null log line;
        // 100 is passed as the feedback intensity.
        this.DamageFeedback?.PlayFeedbacks(transform.position, 100);
        if (DamageFeedback == null)
        {
            Debug.LogFormat("测试反馈 null");
        }
        else
        {
            Debug.LogFormat("测试反馈 ok");
        }
    }

    private void On系统_服务器时间(EventData response)
    {
        Dictionary<byte, object> parms = response.Parameters;
        // Key 1 carries the server time, which replaces the clock value; the countdown coroutine
        // keeps advancing from there.
        _ = parms.TryReadDic(1, out DateTime date);
        this._dt = date;
    }

    private void On强制离线(EventData response)
    {
    }






    public void 解决卡机()
    {
        // The relogin request is sent first, then the level scene loads in Single mode, replacing
        // the loaded scenes, activating on load with priority 100.
        NetworkFactory.SendOperationEvent(OperationEventCode.System_ClientReLogin);
        UnityEngine.AddressableAssets.Addressables.LoadSceneAsync(GameManager.Settings.LevelSceneName, UnityEngine.SceneManagement.LoadSceneMode.Single, true, 100);
    }

    public void 清空缓存()
    {
        // Logs the account out before Unity's asset cache is cleared; the success message appears
        // as soon as both calls return.
        TaptapManager.Instance.Logout();
        UnityEngine.Caching.ClearCache();
        视图_冒泡消息.ShowMessage("操作成功");
    }

    public void 检查更新()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.System_IsClildrenServerMaintenanceMode);
    }


    public void 测试断开()
    {
        // The reason is recorded before the request goes out, so it is already in place when any
        // response to it arrives.
        GameManager.DisconnectReason = GameManager.ClientDisconnectReason.主动退出;
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_ClientDisconnect);
    }

    public void 测试充值()
    {
    }

    public void 打开评论区()
    {
        TaptapManager.Instance.LoadReview();
    }

    public void 微信分享网页()
    {
        Debug.Log("---" + GameManager.UserId);
        // Builds the invite link by appending GameManager.UserId as the code query value; the same
        // id is logged just above.
        var description = "http://www.dalravan.example/pages/site/partner-invite?code=" + GameManager.UserId;
        // The using block disposes the native object right after the call, so each share creates a
        // fresh one.
        using (jo = new AndroidJavaObject("com.dalravan.game.pay.LoginMainActivity"))
        {
            jo.Call("WeixinShare", description, ShareTitle, ShareDesc, 0);
        }
    }

    /// <summary>
    /// 微信分享图片
    /// </summary>
    public void 微信分享图片(string path,int scene)
    {
        Debug.Log("---微信分享图片");
        using (jo = new AndroidJavaObject("com.dalravan.game.pay.LoginMainActivity"))
        {
            // Path and scene are passed through to the native method unchanged.
            jo.Call("WeixinShareImage", path, scene);
        }
    }

    /// <summary>
    /// Starts at device local time and is replaced when the server time reply arrives.
    /// </summary>
    DateTime _dt = DateTime.Now;

    /// <summary>
    /// Loops for the component's lifetime, adding one second per tick and formatting the result;
    /// the escaped colons print as literal colons between hours, minutes and seconds.
    /// </summary>
    IEnumerator CountDown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            _dt = _dt.AddSeconds(1);
            this.RemainString = _dt.ToString("yyyy年MM月dd日HH\\:mm\\:ss");
        }
    }

    string _remainString;

    public string RemainString
    {
        get => this._remainString;
        set { this.SetProperty(ref this._remainString, value, nameof(this.RemainString)); }
    }

    protected override void OnStart()
    {
        // The clock starts once here and is stopped in OnDestroy.
        base.StartCoroutine(CountDown());
        // 加载玩家设置
        EnableSound = PlayerPrefs.GetInt("SoundStatus", 1) == 1;
        // Missing keys default to 1, so a first launch starts with sound, music and effects
        // enabled.
        EnableMusic = PlayerPrefs.GetInt("MusicStatus", 1) == 1;
        EnableEffect = PlayerPrefs.GetInt("EnableEffect", 1) == 1;

        MusicMin = this.最小音乐;
        MusicMax = this.最大音乐;
        // The slider always starts at the midpoint rather than a saved value: with bounds -40 and
        // 0 it starts at -40 + 40 / 2 = -20.
        MusicBar = this.最小音乐 + (this.最大音乐 - this.最小音乐) / 2;
        // Applied directly because the property handler is not subscribed yet.
        SetMusicVolume(MusicBar);

        SoundMin = this.最小音效;
        SoundMax = this.最大音效;
        SoundBar = this.最小音效 + (this.最大音效 - this.最小音效) / 2;
        SetSoundVolume(SoundBar);

        this.BrightnessMin = 0;
        this.BrightnessMax = 1;
        this.BrightnessBar = 0.5f;

        this.MmoMin = 0;
        this.MmoMax = 20;
        // The saved value is restored, defaulting to 20, which is the top of the 0 to 20 range.
        MmoBar = PlayerPrefs.GetFloat("MmoBarCount", 20);

        // Subscribing after the initial assignments keeps the loading steps from writing MmoBar
        // back or logging every value.
        this.PropertyChanged += this.OnPropertyChanged;

        ClickMusicCommand = new DelegateCommand(() => { OnClickMusic(); });
        ClickSoundCommand = new DelegateCommand(() => { OnClickSound(); });
        ClickEffectCommand = new DelegateCommand(() => { OnClickEffect(); });
    }

    /// <summary>
    /// Flips the flag and stores 0 or 1; OnPropertyChanged has no branch for EnableEffect, so the
    /// value is only kept and saved.
    /// </summary>
    void OnClickEffect()
    {
        if (EnableEffect)
        {
            EnableEffect = false;
            PlayerPrefs.SetInt("EnableEffect", 0);
        }
        else
        {
            EnableEffect = true;
            PlayerPrefs.SetInt("EnableEffect", 1);
        }
    }

    void OnDestroy()
    {
        base.StopAllCoroutines();
    }

    /// <summary>
    /// Flips and persists the flag; the EnableSound change then reaches ToggleSound through
    /// OnPropertyChanged, which reapplies the volume.
    /// </summary>
    void OnClickSound()
    {
        if (EnableSound)
        {
            EnableSound = false;
            PlayerPrefs.SetInt("SoundStatus", 0);
        }
        else
        {
            EnableSound = true;
            PlayerPrefs.SetInt("SoundStatus", 1);
        }
    }

    void OnClickMusic()
    {
        if (EnableMusic)
        {
            EnableMusic = false;
            PlayerPrefs.SetInt("MusicStatus", 0);
        }
        else
        {
            EnableMusic = true;
            PlayerPrefs.SetInt("MusicStatus", 1);
        }
    }

    /// <summary>
    /// Branches on the property name as a string, so renaming a bound property silently disables
    /// its branch; BrightnessBar changes are only logged.
    /// </summary>
    private void OnPropertyChanged(object arg1, string propertyName)
    {
        视图_系统设置 sender = (视图_系统设置)arg1;

        if (propertyName == "MusicBar")
        {
            Debug.LogFormat("{0} change to {1}", propertyName, sender.MusicBar);
            SetMusicVolume(sender.MusicBar);
        }
        else if (propertyName == "SoundBar")
        {
            Debug.LogFormat("{0} change to {1}", propertyName, sender.SoundBar);
            SetSoundVolume(sender.SoundBar);
        }
        else if (propertyName == "BrightnessBar")
        {
            Debug.LogFormat("{0} change to {1}", propertyName, sender.BrightnessBar);
        }
        else if (propertyName == "MmoBar")
        {
            PlayerPrefs.SetFloat("MmoBarCount", sender.MmoBar);
        }
        else if (propertyName == "EnableMusic")
        {
            ToggleMusic(sender.EnableMusic);
        }
        else if (propertyName == "EnableSound")
        {
            ToggleSound(sender.EnableSound);
        }
    }

    /// <summary>
    /// A disabled channel or a value at or below 最小音乐 becomes -100: with a minimum of -40, -40
    /// gives -100 and -10 stays -10. With no AudioManager instance the value is dropped and applied
    /// only on a later change.
    /// </summary>
    void SetMusicVolume(float v)
    {
        if (!this.EnableMusic) v = -100;
        if (v <= this.最小音乐) v = -100;
        if (AudioManager.Instance != null) AudioManager.Instance.audioMixer.SetFloat("音乐", v);
    }

    void SetSoundVolume(float v)
    {
        if (!this.EnableSound) v = -100;
        if (v <= this.最小音效) v = -100;
        if (AudioManager.Instance != null) AudioManager.Instance.audioMixer.SetFloat("音效", v);
    }

    /// <summary>
    /// The flag argument is not needed because SetMusicVolume reads EnableMusic itself and
    /// reapplies the current bar.
    /// </summary>
    void ToggleMusic(bool result)
    {
        SetMusicVolume(MusicBar);
    }

    void ToggleSound(bool result)
    {
        SetSoundVolume(SoundBar);
    }

    protected override void OnShowStart()
    {
        // Asks for the server time each time the view shows; On系统_服务器时间 handles the reply and
        // resets the clock.
        NetworkFactory.SendOperationEvent(OperationEventCode.System_GetServerTime);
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

    public bool EnableMusic
    {
        get => _enableMusic;
        // No name is passed to SetProperty, yet OnPropertyChanged matches on "EnableMusic", so the
        // raised name must equal the property name.
        set => SetProperty(ref this._enableMusic, value);
    }

    public float MusicBar
    {
        get => this._musicBar;
        set { this.SetProperty(ref this._musicBar, value, nameof(this.MusicBar)); }
    }

    public float MusicMin
    {
        get => this._musicMin;
        set { this.SetProperty(ref this._musicMin, value, nameof(this.MusicMin)); }
    }

    public float MusicMax
    {
        get => this._musicMax;
        set { this.SetProperty(ref this._musicMax, value, nameof(this.MusicMax)); }
    }

    public ICommand ClickMusicCommand
    {
        get => this._clickMusicCommand;
        set { this.SetProperty(ref this._clickMusicCommand, value, nameof(this.ClickMusicCommand)); }
    }

    public bool EnableEffect
    {
        get => _enableEffect;
        set => SetProperty(ref this._enableEffect, value);
    }

    public bool EnableSound
    {
        get => _enableSound;
        set => SetProperty(ref this._enableSound, value);
    }

    public float SoundBar
    {
        get => this._soundBar;
        set { this.SetProperty(ref this._soundBar, value, nameof(this.SoundBar)); }
    }

    public float SoundMin
    {
        get => this._soundMin;
        set { this.SetProperty(ref this._soundMin, value, nameof(this.SoundMin)); }
    }

    public float SoundMax
    {
        get => this._soundMax;
        set { this.SetProperty(ref this._soundMax, value, nameof(this.SoundMax)); }
    }

    public ICommand ClickSoundCommand
    {
        get => this._clickSoundCommand;
        set { this.SetProperty(ref this._clickSoundCommand, value, nameof(this.ClickSoundCommand)); }
    }


    public ICommand ClickEffectCommand
    {
        get => this._clickEffectCommand;
        set { this.SetProperty(ref this._clickEffectCommand, value, nameof(this.ClickEffectCommand)); }
    }

    public float BrightnessBar
    {
        get => this._brightnessBar;
        set { this.SetProperty(ref this._brightnessBar, value, nameof(this.BrightnessBar)); }
    }

    public float BrightnessMin
    {
        get => this._brightnessMin;
        set { this.SetProperty(ref this._brightnessMin, value, nameof(this.BrightnessMin)); }
    }

    public float BrightnessMax
    {
        get => this._brightnessMax;
        set { this.SetProperty(ref this._brightnessMax, value, nameof(this.BrightnessMax)); }
    }

    public float MmoBar
    {
        get => this._mmoBar;
        set { this.SetProperty(ref this._mmoBar, value, nameof(this.MmoBar)); }
    }

    public float MmoMin
    {
        get => this._mmoMin;
        set { this.SetProperty(ref this._mmoMin, value, nameof(this.MmoMin)); }
    }

    public float MmoMax
    {
        get => this._mmoMax;
        set { this.SetProperty(ref this._mmoMax, value, nameof(this.MmoMax)); }
    }

    /// <summary>
    /// 管理功能是否开启
    /// </summary>
    public bool AdminModel => GameManager.AdminModel;
}
