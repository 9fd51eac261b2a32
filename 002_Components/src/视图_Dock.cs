/*
 * Holds the state of a Unity dock/HUD view as bindable properties. Every setter goes through
 * SetProperty so that data-bound UI sees the change. Network sub-events from NetworkFactory set
 * the red-point and alert flags to true, and the public click methods turn some of them off again.
 * Battle start and end messages fold and unfold the left group. Awake publishes the instance,
 * OnEnable and OnDisable add and remove the listeners as pairs, and Start builds the menu
 * commands, sets the first open states and copies server status from GameManager.
 */
using DG.Tweening;
using Doozy.Engine;
using ExitGames.Client.Photon;
using Peppermint.DataBinding;
using Hope.Common.Code;
using UnityEngine;

public class 视图_Dock : BindableMonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to whichever instance awoke most recently.
    /// </summary>
    public static 视图_Dock Instance;

    private bool _atHome;

    public bool AtHome
    {
        get { return _atHome; }
        set { SetProperty(ref _atHome, value); }
    }

    //新版底层
    private bool _显示赞助按钮;

    public bool 显示赞助按钮
    {
        get { return _显示赞助按钮; }
        set { SetProperty(ref _显示赞助按钮, value); }
    }

    private bool _显示每日特权粒子;

    public bool 显示每日特权粒子
    {
        get { return _显示每日特权粒子; }
        set { SetProperty(ref _显示每日特权粒子, value); }
    }

    /// <summary>
    /// Called from the UI to hide the particle effect. Nothing in this class sets it back to true.
    /// </summary>
    public void 点击每日特权粒子()
    {
        显示每日特权粒子 = false;
    }

    private bool _显示福利基金按钮;

    public bool 显示福利基金按钮
    {
        get { return _显示福利基金按钮; }
        set { SetProperty(ref _显示福利基金按钮, value); }
    }

    /// <summary>
    /// Only the flag is changed here. The EventData payload is not read.
    /// </summary>
    private void On显示赞助按钮(EventData response)
    {
        显示赞助按钮 = true;
    }

    //赠送BP活动
    private void On显示福利基金按钮(EventData response)
    {
        显示福利基金按钮 = true;
    }


    //内嵌动态
    private bool _内嵌动态红点;

    public bool 内嵌动态红点
    {
        get { return _内嵌动态红点; }
        set { SetProperty(ref _内嵌动态红点, value); }
    }

    private string _内嵌动态数量;

    /// <summary>
    /// Kept as a string, so the bound label shows the value exactly as it was assigned.
    /// </summary>
    public string 内嵌动态数量
    {
        get { return _内嵌动态数量; }
        set { SetProperty(ref _内嵌动态数量, value); }
    }

    //成就按钮红点
    private bool _成就按钮红点;

    /// <summary>
    /// The red-point flags from here down to 抽奖累积按钮红点 are set to true only by their matching On红点_
    /// handlers. This class never clears them, so a reset has to come from outside through the
    /// public setter.
    /// </summary>
    public bool 成就按钮红点
    {
        get { return _成就按钮红点; }
        set { SetProperty(ref _成就按钮红点, value); }
    }

    //商城按钮红点
    private bool _商城按钮红点;

    public bool 商城按钮红点
    {
        get { return _商城按钮红点; }
        set { SetProperty(ref _商城按钮红点, value); }
    }

    //活动按钮红点
    private bool _活动按钮红点;

    public bool 活动按钮红点
    {
        get { return _活动按钮红点; }
        set { SetProperty(ref _活动按钮红点, value); }
    }

    //福利按钮红点
    private bool _福利按钮红点;

    public bool 福利按钮红点
    {
        get { return _福利按钮红点; }
        set { SetProperty(ref _福利按钮红点, value); }
    }

    //主城按钮红点
    private bool _主城按钮红点;

    public bool 主城按钮红点
    {
        get { return _主城按钮红点; }
        set { SetProperty(ref _主城按钮红点, value); }
    }

    //攻城按钮红点
    private bool _攻城按钮红点;

    public bool 攻城按钮红点
    {
        get { return _攻城按钮红点; }
        set { SetProperty(ref _攻城按钮红点, value); }
    }

    //抽奖按钮红点
    private bool _抽奖按钮红点;

    public bool 抽奖按钮红点
    {
        get { return _抽奖按钮红点; }
        set { SetProperty(ref _抽奖按钮红点, value); }
    }

    //抽奖累积按钮红点
    private bool _抽奖累积按钮红点;

    public bool 抽奖累积按钮红点
    {
        get { return _抽奖累积按钮红点; }
        set { SetProperty(ref _抽奖累积按钮红点, value); }
    }

    private bool _展开右下角按钮组;

    /// <summary>
    /// Starts as true in Awake. 显示右下角按钮组 is the method the UI calls to change it.
    /// </summary>
    public bool 展开右下角按钮组
    {
        get { return _展开右下角按钮组; }
        set { SetProperty(ref _展开右下角按钮组, value); }
    }

    public void 显示右下角按钮组(bool show)
    {
        展开右下角按钮组 = show;
    }

    //抽奖累积按钮
    private void On红点_抽奖累积按钮(EventData response)
    {
        抽奖累积按钮红点 = true;
    }

    //抽奖按钮
    private void On红点_抽奖按钮(EventData response)
    {
        抽奖按钮红点 = true;
    }

    //攻城红点
    private void On红点_攻城按钮(EventData response)
    {
        攻城按钮红点 = true;
    }

    //主城红点
    private void On红点_主城按钮(EventData response)
    {
        主城按钮红点 = true;
    }

    //福利红点
    private void On红点_福利按钮(EventData response)
    {
        福利按钮红点 = true;
    }

    //活动红点
    private void On红点_活动按钮(EventData response)
    {
        活动按钮红点 = true;
    }

    //商城红点
    private void On红点_商城按钮(EventData response)
    {
        商城按钮红点 = true;
    }

    //成就红点
    private void On红点_成就按钮(EventData response)
    {
        成就按钮红点 = true;
    }

    /// <summary>
    /// Battle messages come through the Message bus, registered in OnEnable. The end of a battle
    /// unfolds the left group and the start of a battle folds it.
    /// </summary>
    private void OnBattleEnd(BattleEndMessage obj)
    {
        LeftGroupOpen = true;
    }

    private void OnBattleStart(BattleStartMessage obj)
    {
        LeftGroupOpen = false;
    }

    //等级礼包红点
    private void On等级礼包提醒(EventData response)
    {
        Debug.LogFormat("On等级礼包提醒");
        ShowFiliRedPoint = true;
    }

    /// <summary>
    /// Registers 12 network sub-event handlers and 2 message listeners. Every add must have a
    /// matching remove in OnDisable. Otherwise the handlers would keep writing properties while the
    /// view is disabled.
    /// </summary>
    void OnEnable()
    {
        #region 订阅
        NetworkFactory.AddSubEventListener(SubEventCode.Sub_帮派管理, Alert_帮派成员申请列表);
        NetworkFactory.AddSubEventListener(SubEventCode.Sub_帮派组队服务_申请, Alert_新队员申请);
        NetworkFactory.AddSubEventListener(SubEventCode.Sub_等级礼包提醒, On等级礼包提醒);
        NetworkFactory.AddSubEventListener(SubEventCode.Sub_红点_成就按钮, On红点_成就按钮);
        NetworkFactory.AddSubEventListener(SubEventCode.Sub_红点_商城按钮, On红点_商城按钮);
        NetworkFactory.AddSubEventListener(SubEventCode.Sub_红点_活动按钮, On红点_活动按钮);
        NetworkFactory.AddSubEventListener(SubEventCode.Sub_红点_福利按钮, On红点_福利按钮);
        NetworkFactory.AddSubEventListener(SubEventCode.Sub_红点_主城按钮, On红点_主城按钮);
        NetworkFactory.AddSubEventListener(SubEventCode.Sub_红点_攻城按钮, On红点_攻城按钮);
        NetworkFactory.AddSubEventListener(SubEventCode.Sub_红点_抽奖按钮, On红点_抽奖按钮);
        NetworkFactory.AddSubEventListener(SubEventCode.Sub_红点_抽奖累积按钮, On红点_抽奖累积按钮);
        NetworkFactory.AddSubEventListener(SubEventCode.Sub_显示福利基金按钮, On显示福利基金按钮);
        #endregion

        Message.AddListener<BattleStartMessage>(OnBattleStart);
        Message.AddListener<BattleEndMessage>(OnBattleEnd);
    }


    /// <summary>
    /// Removes exactly the same method groups that OnEnable added. Delegates built from the same
    /// method on the same instance compare equal, which lets the removal match the registration.
    /// </summary>
    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.Sub_帮派管理, Alert_帮派成员申请列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Sub_帮派组队服务_申请, Alert_新队员申请);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Sub_等级礼包提醒, On等级礼包提醒);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Sub_红点_成就按钮, On红点_成就按钮);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Sub_红点_商城按钮, On红点_商城按钮);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Sub_红点_活动按钮, On红点_活动按钮);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Sub_红点_福利按钮, On红点_福利按钮);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Sub_红点_主城按钮, On红点_主城按钮);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Sub_红点_攻城按钮, On红点_攻城按钮);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Sub_红点_抽奖按钮, On红点_抽奖按钮);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Sub_红点_抽奖累积按钮, On红点_抽奖累积按钮);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Sub_显示福利基金按钮, On显示福利基金按钮);

        Message.RemoveListener<BattleStartMessage>(OnBattleStart);
        Message.RemoveListener<BattleEndMessage>(OnBattleEnd);
    }

    //跨服玩法相关
    bool _enableWechat;

    /// <summary>
    /// The cross-server fields below are filled by RefreshServerStatus, and only there in this
    /// class.
    /// </summary>
    public bool EnableWechat
    {
        get { return _enableWechat; }
        set { SetProperty(ref _enableWechat, value); }
    }

    bool _hasShop;

    public bool HasShop
    {
        get { return _hasShop; }
        set { SetProperty(ref _hasShop, value); }
    }

    bool _canPay;

    public bool CanPay
    {
        get { return _canPay; }
        set { SetProperty(ref _canPay, value); }
    }

    bool _canTrade;

    public bool CanTrade
    {
        get { return _canTrade; }
        set { SetProperty(ref _canTrade, value); }
    }

    bool _globalServer;

    public bool GlobalServer
    {
        get { return _globalServer; }
        set { SetProperty(ref _globalServer, value); }
    }

    int _serverId;

    public int ServerId
    {
        get { return _serverId; }
        set { SetProperty(ref _serverId, value); }
    }

    string _serverName;

    public string ServerName
    {
        get { return _serverName; }
        set { SetProperty(ref _serverName, value); }
    }

    int _originalServerId;

    public int OriginalServerId
    {
        get { return _originalServerId; }
        set { SetProperty(ref _originalServerId, value); }
    }

    string _originalServerName;

    public string OriginalServerName
    {
        get { return _originalServerName; }
        set { SetProperty(ref _originalServerName, value); }
    }

    /// <summary>
    /// The disconnect reason is stored on GameManager before the apply request is sent. Any code
    /// that reads it after the send therefore sees 进入跨服.
    /// </summary>
    public void 进入跨服()
    {
        GameManager.DisconnectReason = GameManager.ClientDisconnectReason.进入跨服;
        NetworkFactory.SendOperationEvent(OperationEventCode.Apply_EnterGlobalServer);
    }

    /// <summary>
    /// Mirrors 进入跨服: it records 返回本服 first, then sends the exit request.
    /// </summary>
    public void 返回本服()
    {
        GameManager.DisconnectReason = GameManager.ClientDisconnectReason.返回本服;
        NetworkFactory.SendOperationEvent(OperationEventCode.Apply_ExitGlobalServer);
    }

    /// <summary>
    /// Returns with no property changed if LocalSettings is null. Wechat and shop come from
    /// LocalSettings, and the other values come from GameManager statics. The method is public, so
    /// callers can run it again to bring the view up to date after a server change.
    /// </summary>
    public void RefreshServerStatus()
    {
        if (GameManager.Instance.LocalSettings == null) return;

        EnableWechat = GameManager.Instance.LocalSettings.EnableWechat;
        HasShop = GameManager.Instance.LocalSettings.EnableShop;
        CanPay = GameManager.CanPay;
        CanTrade = GameManager.CanTrade;
        GlobalServer = GameManager.GlobalServer;
        ServerId = GameManager.ServerId;
        ServerName = GameManager.ServerName;
        OriginalServerId = GameManager.OriginalServerId;
        OriginalServerName = GameManager.OriginalServerName;
        Debug.LogFormat("*********** RefreshServerStatus:{0},{1}", OriginalServerId, OriginalServerName);
    }

    /// <summary>
    /// Sets the static Instance, expands the bottom-right group, and registers this object as a
    /// binding source keyed by its type name. Renaming the class therefore changes the key that
    /// bindings resolve against.
    /// </summary>
    void Awake()
    {
        Instance = this;
        展开右下角按钮组 = true;
        BindingHelper.AddSource(GetType().Name, this);
    }

    /// <summary>
    /// Start runs after Awake and OnEnable. Any values that handlers set on these properties before
    /// this point are overwritten here.
    /// </summary>
    protected void Start()
    {
        // The commands wrap OnShowMenu and OnHideMenu. They stay null until Start runs, so a
        // binding that resolves earlier sees no command.
        ShowMenuCommand = new DelegateCommand(delegate { OnShowMenu(); });
        HideMenuCommand = new DelegateCommand(delegate { OnHideMenu(); });

        ShowMenu = true;
        LeftGroupOpen = true;
        ControlGroupOpen = true;
        // Copies the first server status. It does nothing if LocalSettings has not loaded yet.
        RefreshServerStatus();
        ShowAdButton = true;
    }

    public void 点击广告按钮()
    {
        Debug.LogFormat("你点击了广告按钮");
    }

    /// <summary>
    /// Set by the faction-management sub-event and cleared by FactionAlert_Onclick.
    /// </summary>
    private void Alert_帮派成员申请列表(EventData response)
    {
        FactionAlert = true;
    }

    /// <summary>
    /// Set by the team-application sub-event and cleared by NewTeamMemberAlert_Onclick.
    /// </summary>
    private void Alert_新队员申请(EventData response)
    {
        NewTeamMemberAlert = true;
    }

    public void FactionAlert_Onclick()
    {
        FactionAlert = false;
    }

    public void NewTeamMemberAlert_Onclick()
    {
        NewTeamMemberAlert = false;
    }

    /// <summary>
    /// 广告按钮
    /// </summary>
    private bool _showAdButton;

    /// <summary>
    /// Set to true in Start. Nothing else in this class writes it.
    /// </summary>
    public bool ShowAdButton
    {
        get { return _showAdButton; }
        set { SetProperty(ref _showAdButton, value); }
    }

    //主菜单折叠
    private bool _showFiliRedPoint;

    public bool ShowFiliRedPoint
    {
        get { return _showFiliRedPoint; }
        set { SetProperty(ref _showFiliRedPoint, value); }
    }

    private bool _showMenu;

    public bool ShowMenu
    {
        get { return _showMenu; }
        set { SetProperty(ref _showMenu, value); }
    }

    private ICommand _showMenuCommand;

    /// <summary>
    /// Assigned through SetProperty, so bindings notice when Start replaces the null value with a
    /// real command.
    /// </summary>
    public ICommand ShowMenuCommand
    {
        get { return _showMenuCommand; }
        set { SetProperty(ref _showMenuCommand, value); }
    }

    private ICommand _hideMenuCommand;

    public ICommand HideMenuCommand
    {
        get { return _hideMenuCommand; }
        set { SetProperty(ref _hideMenuCommand, value); }
    }

    private void OnHideMenu()
    {
        ShowMenu = false;
    }

    private void OnShowMenu()
    {
        ShowMenu = true;
    }

    public void ClearRedPoint()
    {
        ShowFiliRedPoint = false;
    }

    private bool _factionAlert;

    public bool FactionAlert
    {
        get { return _factionAlert; }
        set { SetProperty(ref _factionAlert, value); }
    }

    private bool _newTeamMemberAlert;

    public bool NewTeamMemberAlert
    {
        get { return _newTeamMemberAlert; }
        set { SetProperty(ref _newTeamMemberAlert, value); }
    }
    
    //UI折叠
    private bool _leftGroupOpen;

    /// <summary>
    /// Written by Start, by the battle handlers and by the Open and Close methods. The last write
    /// wins. For example, a BattleStartMessage after a call to OpenLeftGroup leaves the group
    /// folded.
    /// </summary>
    public bool LeftGroupOpen
    {
        get { return _leftGroupOpen; }
        set { SetProperty(ref _leftGroupOpen, value); }
    }

    public void CloseLeftGroup()
    {
        LeftGroupOpen = false;
    }

    public void OpenLeftGroup()
    {
        LeftGroupOpen = true;
    }

    private bool _controlGroupOpen;

    /// <summary>
    /// Set to true in Start. Only OpenControlGroup and CloseControlGroup change it after that.
    /// </summary>
    public bool ControlGroupOpen
    {
        get { return _controlGroupOpen; }
        set { SetProperty(ref _controlGroupOpen, value); }
    }

    public void CloseControlGroup()
    {
        ControlGroupOpen = false;
    }

    public void OpenControlGroup()
    {
        ControlGroupOpen = true;
    }

    /// <summary>
    /// Worked out from GameManager on each read rather than stored with SetProperty, so no change
    /// notification is raised for it.
    /// </summary>
    public bool Admin => GameManager.IsGameManager;
}
