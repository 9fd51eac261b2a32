/*
 * Admin panel view model that sends admin operation requests to the server and shows what comes
 * back. Most public methods are button targets that send one operation code, some with the bound
 * PlayerId, BattleId, prop fields or the selected robot's Id. While the panel is shown, a
 * coroutine asks for network info once a second, and On管理员_获取在线人数 writes the three counts into
 * bindable properties. Switching to the 机器人 tab requests the robot list, which On管理员_机器人列表
 * rebuilds into RobotList. Clicking a row stores it in _selectedRobot, and the robot commands that
 * take an Id do nothing until a row has been clicked.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Newtonsoft.Json.Linq;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class 视图_管理员面板 : BaseViewModel<视图_管理员面板>
{
    /// <summary>
    /// Tabs of the panel; ClickPageTab parses a button's string argument against these member
    /// names.
    /// </summary>
    public enum AdminPageTab : byte
    {
        首页,
        机器人,
        联赛
    }

    /// <summary>
    /// Its text is parsed into a short and sent as an operation code by 发送子请求.
    /// </summary>
    public InputField 子请求输入;
    short _battleId;
    byte _robotType;
    int _playerId;
    string _propName;
    int _propAmount;
    AdminPageTab _pageTab;
    /// <summary>
    /// Set only by OnClickRobot; the robot commands send its Id and return early while it is null.
    /// </summary>
    RobotItemViewModel _selectedRobot;
    private string _robotName;
    int _totalActor;
    int _onlineActor;
    int _offlineActor;
    float _brightnessMax;
    float _mmoBar;
    float _mmoMin;
    float _mmoMax;

    #region 机器人

    /// <summary>
    /// Cleared and refilled in full each time a robot list response arrives, so it always mirrors
    /// the latest reply.
    /// </summary>
    public ObservableList<RobotItemViewModel> RobotList { get; set; } = new ObservableList<RobotItemViewModel>();

    /// <summary>
    /// One bindable row of the robot list; each setter goes through SetProperty so bound widgets
    /// refresh when a value changes.
    /// </summary>
    public class RobotItemViewModel : BindableObject
    {
        /// <summary>
        /// Meta row found by matching the robot's character type; the icon comes from it.
        /// </summary>
        public CharacterObject CharacterObject;
        /// <summary>
        /// Server-side identity of the robot, sent as the argument of every selected-robot command.
        /// </summary>
        public ObjectId Id;
        string _factionName;
        string _playerName;
        long _power;
        bool _selected;
        string _sprite;
        bool _online;
        int _level;
        int _playerId;
        ICommand _clickCommand;

        /// <summary>
        /// Only the identity, meta row and icon are set here; the handler fills name, level, power,
        /// online state and player id through an object initializer.
        /// </summary>
        public RobotItemViewModel(CharacterObject meta, ObjectId id)
        {
            this.Id = id;
            this.CharacterObject = meta;
            this.Sprite = meta.ModelMeta.IconPrefab;
        }

        public string Sprite
        {
            get => this._sprite;
            set { this.SetProperty(ref this._sprite, value, nameof(this.Sprite)); }
        }

        public long Power
        {
            get => this._power;
            set { this.SetProperty(ref this._power, value, nameof(this.Power)); }
        }

        public string PlayerName
        {
            get => this._playerName;
            set { this.SetProperty(ref this._playerName, value, nameof(this.PlayerName)); }
        }

        public ICommand ClickCommand
        {
            get => this._clickCommand;
            set { this.SetProperty(ref this._clickCommand, value, nameof(this.ClickCommand)); }
        }

        public bool Selected
        {
            get => this._selected;
            set { this.SetProperty(ref this._selected, value, nameof(this.Selected)); }
        }

        public bool Online
        {
            get => this._online;
            set { this.SetProperty(ref this._online, value, nameof(this.Online)); }
        }

        public int Level
        {
            get => this._level;
            set { this.SetProperty(ref this._level, value, nameof(this.Level)); }
        }

        public int PlayerId
        {
            get => this._playerId;
            set { this.SetProperty(ref this._playerId, value, nameof(this.PlayerId)); }
        }

        public string FactionName
        {
            get => this._factionName;
            set { this.SetProperty(ref this._factionName, value, nameof(this.FactionName)); }
        }
    }

    #endregion

    /// <summary>
    /// Each Add here has a matching Remove in OnDisable with the same code and method, so these
    /// handlers run only while the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.System_Client_Disconnect_Response,
            this.On强制离线);
        NetworkFactory.AddSubEventListener(SubEventCode.Admin_GetNetworkInfo_Response, this.On管理员_获取在线人数);
        NetworkFactory.AddSubEventListener(SubEventCode.Admin_Robot_List, this.On管理员_机器人列表);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.System_Client_Disconnect_Response,
            this.On强制离线);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Admin_GetNetworkInfo_Response, this.On管理员_获取在线人数);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Admin_Robot_List, this.On管理员_机器人列表);
    }

    /// <summary>
    ///     机器人列表
    /// </summary>
    private void On管理员_机器人列表(EventData response)
    {
        // Key 1 of the response holds the list; each element is itself a byte-keyed dictionary
        // describing one robot.
        Dictionary<byte, object> parameters = response.Parameters;
        _ = parameters.TryReadDic(1, out IList resParam);

        Debug.LogFormat("On管理员_机器人列表:" + resParam.Count);

        // Clearing first makes the reply replace the old rows instead of appending to them.
        RobotList.Clear();
        foreach (Dictionary<byte, object> resParamItem in resParam)
        {
            // Keys 1 to 7 carry id, character type, player name, level, power, online flag and
            // player id; the success results are discarded.
            _ = resParamItem.TryReadDic(1, out ObjectId id);
            _ = resParamItem.TryReadDic(2, out byte characterType);
            _ = resParamItem.TryReadDic(3, out string playerName);
            _ = resParamItem.TryReadDic(4, out int level);
            _ = resParamItem.TryReadDic(5, out int power);
            _ = resParamItem.TryReadDic(6, out bool online);
            _ = resParamItem.TryReadDic(7, out int playerId);

            // The first meta row whose Id equals the character type is used; with no match the
            // entry is logged and skipped, so a reply of 5 robots with one unknown type yields 4
            // rows.
            CharacterObject characterObject =
                MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == characterType);
            if (characterObject == null)
            {
                Debug.LogErrorFormat("角色未找到:" + characterType);
                continue;
            }

            // The int power read from the reply is widened into the long Power property.
            RobotItemViewModel itemViewModel = new RobotItemViewModel(characterObject, id)
            {
                PlayerName = playerName,
                Level = level,
                Power = power,
                Online = online,
                PlayerId = playerId
            };
            // The command is assigned after construction so the lambda can capture the row; the
            // variable is declared inside the loop, so each command selects its own row.
            itemViewModel.ClickCommand = new DelegateCommand(() => { this.OnClickRobot(itemViewModel); });
            RobotList.Add(itemViewModel);
        }
    }

    public void 发送子请求()
    {
        // Convert.ToInt16 throws on text that is not a number or lies outside -32768 to 32767, in
        // which case nothing is sent; the panel's PlayerId goes along as the argument.
        NetworkFactory.SendOperationEvent(Convert.ToInt16(this.子请求输入.text), this.PlayerId);
    }

    /// <summary>
    /// Keeps a single selection: every row is cleared first, then only the clicked row is marked,
    /// so clicking row B after row A leaves just B selected.
    /// </summary>
    void OnClickRobot(RobotItemViewModel vm)
    {
        foreach (RobotItemViewModel robotItemViewModel in RobotList)
            robotItemViewModel.Selected = false;
        this._selectedRobot = vm;
        this._selectedRobot.Selected = true;
    }

    /// <summary>
    /// Keys 1 to 3 are total, online and offline counts; assigning the properties raises change
    /// notifications for the bound labels.
    /// </summary>
    private void On管理员_获取在线人数(EventData response)
    {
        Dictionary<byte, object> parms = response.Parameters;
        _ = parms.TryReadDic(1, out int totalActor);
        _ = parms.TryReadDic(2, out int onlineActor);
        _ = parms.TryReadDic(3, out int offlineActor);

        this.TotalActor = totalActor;
        this.OnlineActor = onlineActor;
        this.OfflineActor = offlineActor;
    }

    /// <summary>
    /// A disconnect response from the server closes the local connection.
    /// </summary>
    private void On强制离线(EventData response)
    {
        NetworkFactory.Instance.Disconnect();
    }

    /// <summary>
    ///     断开连接
    /// </summary>
    public void 测试断开()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_ClientDisconnect);
    }

    /// <summary>
    ///     玩家自杀
    /// </summary>
    public void 我要自杀()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_PlayerSaicide);
    }

    /// <summary>
    ///     角色升级
    /// </summary>
    public void 角色升级()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Character_LevelUp);
    }

    /// <summary>
    ///     角色降级
    /// </summary>
    public void 角色降级()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Character_LevelDown);
    }

    /// <summary>
    ///     战斗ID
    /// </summary>
    public short BattleId
    {
        get => this._battleId;
        set { this.SetProperty(ref this._battleId, value, nameof(this.BattleId)); }
    }

    /// <summary>
    ///     模拟战斗
    /// </summary>
    public void 模拟战斗()
    {
        // BattleId travels as a short, matching its bound property type.
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_SimulateBattle, this.BattleId);
    }

    /// <summary>
    ///     发送道具
    /// </summary>
    public void 发送道具()
    {
        // PlayerId, PropName and PropAmount are sent exactly as bound; no range or empty check
        // happens here.
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_SendItem, this.PlayerId, this.PropName,
            this.PropAmount);
    }

    /// <summary>
    ///     解锁战斗
    /// </summary>
    public void 解锁战斗()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Character_UnlockBattle, this.PlayerId);
    }

    public void 测试充值()
    {
    }

    /// <summary>
    /// This and the following timed-event buttons send their operation code with no parameters.
    /// </summary>
    public void 每日凌晨5点()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_OnDailyEvent5);
    }

    public void 每日晚上6点()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_OnDailyEvent18);
    }

    public void 每日晚上10点()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_OnDailyEvent22);
    }

    public void 周一早晨9点()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_OnWeeklyEvent9);
    }

    public void 周日晚上9点()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_OnWeeklyEventEnd9);
    }

    public void 每小时执行()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_OnHourlyEvent);
    }

    public void 刷新抽奖()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Prize_ResetPrizeCenter);
    }

    public void 刷新签到()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Daily_ResetSignIn);
    }

    /// <summary>
    /// The account actions below all target whatever PlayerId is currently bound.
    /// </summary>
    public void 管理员_禁言()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Account_Muting, this.PlayerId);
    }

    public void 管理员_解除禁言()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Account_UnMuting, this.PlayerId);
    }

    public void 管理员_封号()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Account_Banning, this.PlayerId);
    }

    public void 管理员_解除封号()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Account_UnBanning, this.PlayerId);
    }

    public void 管理员_踢人()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Account_Kicking, this.PlayerId);
    }

    /// <summary>
    ///     创建机器人
    /// </summary>
    public string RobotName
    {
        get => _robotName;
        // Unlike most setters here, no property name is passed to SetProperty.
        set => SetProperty(ref _robotName, value);
    }

    public byte RobotType
    {
        get => _robotType;
        set => SetProperty(ref _robotType, value);
    }


    public void 创建机器人()
    {
        // Reads the backing fields directly, which hold the same values as RobotName and
        // RobotType.
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Robot_Create, _robotName, _robotType);
    }

    /// <summary>
    ///     切换机器人身份
    /// </summary>
    public void 切换机器人身份()
    {
        // Without a selected row the click is ignored and nothing is sent.
        if (this._selectedRobot == null) return;
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Robot_SwitchIdentity, this._selectedRobot.Id);
    }

    /// <summary>
    ///     开始联赛
    /// </summary>
    public void 机器人参加联赛()
    {
        if (this._selectedRobot == null) return;
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Robot_StartLeagueTest, this._selectedRobot.Id);
    }

    /// <summary>
    ///     退出联赛
    /// </summary>
    public void 机器人退出联赛()
    {
        if (this._selectedRobot == null) return;
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Robot_StopLeagueTest, this._selectedRobot.Id);
    }

    /// <summary>
    ///     机器人通天塔加层
    /// </summary>
    public void 机器人通天塔加层()
    {
        if (this._selectedRobot == null) return;
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Robot_Babel_Add, this._selectedRobot.Id);
    }

    /// <summary>
    ///     机器人通天塔减层
    /// </summary>
    public void 机器人通天塔减层()
    {
        if (this._selectedRobot == null) return;
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Robot_Babel_Minus, this._selectedRobot.Id);
    }

    /// <summary>
    ///     机器人组队
    /// </summary>
    public void 机器人组队()
    {
        if (this._selectedRobot == null) return;
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Robot_JoinParty, this._selectedRobot.Id);
    }

    /// <summary>
    ///     机器人离队
    /// </summary>
    public void 机器人离队()
    {
        if (this._selectedRobot == null) return;
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Robot_LeaveParty, this._selectedRobot.Id);
    }

    /// <summary>
    ///     机器人上线
    /// </summary>
    public void 机器人上线()
    {
        if (this._selectedRobot == null) return;
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Robot_SimulateLogin, this._selectedRobot.Id);
    }

    /// <summary>
    ///     机器人下线
    /// </summary>
    public void 机器人下线()
    {
        if (this._selectedRobot == null) return;
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Robot_SimulateLogout, this._selectedRobot.Id);
    }

    /// <summary>
    ///     机器人移动
    /// </summary>
    public void 机器人移动()
    {
        // Unlike the other robot commands, this one does not use the selected robot and sends no
        // Id.
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Robot_Move);
    }

    /// <summary>
    /// Each run sends one request, waits a second, starts a fresh copy of itself and then ends, so
    /// requests go out once per second until StopAllCoroutines runs in OnHideStart.
    /// </summary>
    IEnumerator CheckActorAmount()
    {
        // 广播发送管理员发送请求，要求服务器返回网络数据
        NetworkFactory.SendOperationEvent(OperationEventCode.Admin_GetNetworkInfo);
        yield return new WaitForSeconds(1f);
        base.StartCoroutine(CheckActorAmount());
    }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        // Polling starts each time the panel begins to show.
        base.StartCoroutine(CheckActorAmount());
    }

    protected override void OnShowFinished()
    {
    }

    protected override void OnHideStart()
    {
        // Stops the polling chain, along with any other coroutine running on this component.
        base.StopAllCoroutines();
    }

    protected override void OnHideFinished()
    {
    }

    /// <summary>
    ///     玩家ID
    /// </summary>
    public int PlayerId
    {
        get => this._playerId;
        set { this.SetProperty(ref this._playerId, value, nameof(this.PlayerId)); }
    }

    /// <summary>
    ///     道具名称
    /// </summary>
    public string PropName
    {
        get => this._propName;
        set { this.SetProperty(ref this._propName, value, nameof(this.PropName)); }
    }

    /// <summary>
    ///     道具数量
    /// </summary>
    public int PropAmount
    {
        get => this._propAmount;
        set { this.SetProperty(ref this._propAmount, value, nameof(this.PropAmount)); }
    }

    /// <summary>
    ///     全网在线
    /// </summary>
    public int TotalActor
    {
        get => this._totalActor;
        set { this.SetProperty(ref this._totalActor, value, nameof(this.TotalActor)); }
    }

    /// <summary>
    ///     在线玩家
    /// </summary>
    public int OnlineActor
    {
        get => this._onlineActor;
        set { this.SetProperty(ref this._onlineActor, value, nameof(this.OnlineActor)); }
    }

    /// <summary>
    ///     离线玩家
    /// </summary>
    public int OfflineActor
    {
        get => this._offlineActor;
        set { this.SetProperty(ref this._offlineActor, value, nameof(this.OfflineActor)); }
    }

    /// <summary>
    ///     服务器名字
    /// </summary>
    public string ServerName => 视图_服务器列表.SelectedServer.name;

    /// <summary>
    ///     高级设置 滑动条
    /// </summary>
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
    ///     管理功能是否开启
    /// </summary>
    public bool AdminModel => GameManager.AdminModel;

    public AdminPageTab PageTab
    {
        get => _pageTab;
        set => SetProperty(ref _pageTab, value);
    }

    /// <summary>
    /// Enum.TryParse matches member names case-sensitively and also accepts numeric strings, so "1"
    /// selects 机器人; any text that fails to parse falls back to 首页.
    /// </summary>
    public void ClickPageTab(string tabName)
    {
        if (Enum.TryParse(tabName, out AdminPageTab page))
        {
            this.PageTab = page;
        }
        else
        {
            this.PageTab = AdminPageTab.首页;
        }

        // Only the robot tab triggers a request, and every click on it asks again, which refreshes
        // RobotList.
        if (this.PageTab == AdminPageTab.机器人)
            NetworkFactory.SendOperationEvent(OperationEventCode.Admin_Robot_List);
    }
}
