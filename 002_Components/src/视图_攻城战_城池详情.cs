/*
 * Drives a data-bound panel showing the state of one city in a siege battle: its countdown or
 * fighting status, the two sides, the units heading there, the player's own units and a battle
 * log. Show looks the city up in the meta table and stores it in _meta, then either loads the
 * panel node or, if it is already visible, re-requests the overview data. Picking a tab sends a
 * request to the server, and the listeners registered in OnEnable turn the replies into bindable
 * properties and list rows. A coroutine started in OnStart ticks once a second, counting down
 * every row and the city timer.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 攻城战_城池详情
/// </summary>
public class 视图_攻城战_城池详情 : BaseViewModel<视图_攻城战_城池详情>
{
    /// <summary>
    /// 城池名称
    /// </summary>
    private string _cityName;
    public string CityName
    {
        get { return _cityName; }
        set { SetProperty(ref _cityName, value); }
    }

    /// <summary>
    /// 奖励
    /// </summary>
    private string _awardContent;
    public string AwardContent
    {
        get { return _awardContent; }
        set { SetProperty(ref _awardContent, value); }
    }

    /// <summary>
    /// Chooses the branch taken in UpdateCityCountDown: 备战中 shows a countdown, 开战中 shows faction
    /// strengths, and any other status leaves the strings as they were.
    /// </summary>
    private CityStatus _cityStatus;
    public CityStatus CityStatus
    {
        get { return _cityStatus; }
        set { SetProperty(ref _cityStatus, value); }
    }

    /// <summary>
    /// Rebuilt on each tick from CityStatus and CitySecond, e.g. "开战倒计时:01:29" or "战斗中".
    /// </summary>
    private string _cityStatusString;
    public string CityStatusString
    {
        get { return _cityStatusString; }
        set { SetProperty(ref _cityStatusString, value); }
    }

    /// <summary>
    /// 开战倒计时(秒)
    /// </summary>
    private short _citySecond;
    /// <summary>
    /// Seconds left before the fight starts; UpdateCityCountDown lowers it by one per call but
    /// never below zero.
    /// </summary>
    public short CitySecond
    {
        get { return _citySecond; }
        set { SetProperty(ref _citySecond, value); }
    }

    /// <summary>
    /// 奖励
    /// </summary>
    private string _cityAward;
    public string CityAward
    {
        get { return _cityAward; }
        set { SetProperty(ref _cityAward, value); }
    }

    /// <summary>
    /// 备战方阵营名称
    /// </summary>
    private string _blueFactionName;
    public string BlueFactionName
    {
        get { return _blueFactionName; }
        set { SetProperty(ref _blueFactionName, value); }
    }

    /// <summary>
    /// 进攻方阵营名称
    /// </summary>
    private string _redFactionName;
    public string RedFactionName
    {
        get { return _redFactionName; }
        set { SetProperty(ref _redFactionName, value); }
    }

    /// <summary>
    /// 进攻方
    /// </summary>
    private string _redFactionString;
    public string RedFactionString
    {
        get { return _redFactionString; }
        set { SetProperty(ref _redFactionString, value); }
    }

    /// <summary>
    /// 防守方
    /// </summary>
    private string _blueFactionString;
    public string BlueFactionString
    {
        get { return _blueFactionString; }
        set { SetProperty(ref _blueFactionString, value); }
    }

    /// <summary>
    /// 进攻阵营 多少人
    /// </summary>
    private short _redFactionCount;
    /// <summary>
    /// Filled from key 8 of the city detail reply and shown in RedFactionString only while the city
    /// is 开战中.
    /// </summary>
    public short RedFactionCount
    {
        get { return _redFactionCount; }
        set { SetProperty(ref _redFactionCount, value); }
    }

    /// <summary>
    /// 备战方 多少人
    /// </summary>
    private short _blueFactionCount;
    /// <summary>
    /// Filled from key 6 of the city detail reply, the value read into blueSecond.
    /// </summary>
    public short BlueFactionCount
    {
        get { return _blueFactionCount; }
        set { SetProperty(ref _blueFactionCount, value); }
    }

    /// <summary>
    /// Units of every player attacking this city; rebuilt by the full list reply, patched by the
    /// add, update and delete events, and ticked without the city name.
    /// </summary>
    public ObservableList<AttackMemberViewModel> AttackList { get; } = new ObservableList<AttackMemberViewModel>();
    /// <summary>
    /// 我的出征列表
    /// </summary>
    public ObservableList<AttackMemberViewModel> MyList { get; } = new ObservableList<AttackMemberViewModel>();

    /// <summary>
    /// 战报
    /// </summary>
    public ObservableList<CityBattleLogViewModel> LogList { get; } = new ObservableList<CityBattleLogViewModel>();

    /// <summary>
    /// One battle log row; its setters pass isNotifying false, so values are meant to be set before
    /// the row is added to LogList.
    /// </summary>
    public class CityBattleLogViewModel : BindableObject
    {
        /// <summary>
        /// Plain field that is sent back to the server when the row is clicked, to ask for the
        /// battle's detail.
        /// </summary>
        public ObjectId BattleId;

        private string _content;
        public string Content
        {
            get { return _content; }
            set { SetProperty(ref _content, value, isNotifying: false); }
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value, isNotifying: false); }
        }
    }

    /// <summary>
    /// One unit row shared by AttackList and MyList; its setters do not raise change events, so the
    /// list refresh or the add is what makes new values show.
    /// </summary>
    public class AttackMemberViewModel : BindableObject
    {
        /// <summary>
        /// Set only by the MyList handlers, and only when the city id in the reply is found in the
        /// meta table.
        /// </summary>
        public CityObject CityMeta;

        public ModelObject ModelMeta;
        /// <summary>
        /// Star and Power come from the server reply; the byte star is widened to int.
        /// </summary>
        public AttackMemberViewModel(byte star, int power)
        {
            this.Star = star;
            this.Power = power;
        }
        private MongoDB.Bson.ObjectId _id;
        public MongoDB.Bson.ObjectId Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, isNotifying: false); }
        }

        /// <summary>
        /// 点击武将项事件
        /// </summary>
        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value, isNotifying: false); }
        }

        private string _animalName;
        /// <summary>
        /// 动物名字
        /// </summary>
        public string AnimalName
        {
            get { return _animalName; }
            set { SetProperty(ref _animalName, value, isNotifying: false); }
        }

        private string _ownerName;
        /// <summary>
        /// 所属玩家
        /// </summary>
        public string OwnerName
        {
            get { return _ownerName; }
            set { SetProperty(ref _ownerName, value, isNotifying: false); }
        }

        /// <summary>
        /// 目标城市
        /// </summary>
        private string _cityName;
        public string CityName
        {
            get { return _cityName; }
            set { SetProperty(ref _cityName, value, isNotifying: false); }
        }

        /// <summary>
        /// 当前行走状态
        /// </summary>
        private string _travelInfo;
        public string TravelInfo
        {
            get { return _travelInfo; }
            set { SetProperty(ref _travelInfo, value, isNotifying: false); }
        }
        /// <summary>
        /// 所属阵营
        /// </summary>
        private string _factionName;
        public string FactionName
        {
            get { return _factionName; }
            set { SetProperty(ref _factionName, value, isNotifying: false); }
        }
        /// <summary>
        /// Plain field, not a notifying property; UpdateCountDown lowers it by one per tick and
        /// stops at zero.
        /// </summary>
        public short RemainSecond;

        /// <summary>
        /// 单位状态
        /// 等待中 备战中 行军中 返回中
        /// </summary>
        private CityAnimalStatus _status;
        public CityAnimalStatus Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value, isNotifying: false); }
        }

        /// <summary>
        /// 品相
        /// </summary>
        private string _modelName;
        public string ModelName
        {
            get { return _modelName; }
            set { SetProperty(ref _modelName, value, isNotifying: false); }
        }

        /// <summary>
        /// 动物等级
        /// </summary>
        private int _level;
        public int Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value, isNotifying: false); }
        }

        /// <summary>
        /// 动物参战-女王品相
        /// </summary>
        private int _star;
        public int Star
        {
            get { return _star; }
            set { SetProperty(ref _star, value, isNotifying: false); }
        }
        /// <summary>
        /// 动物参战-参战评分
        /// </summary>
        private int _power;
        public int Power
        {
            get { return _power; }
            set { SetProperty(ref _power, value, isNotifying: false); }
        }

        private ICommand _attackCommand;
        public ICommand AttackCommand
        {
            get { return _attackCommand; }
            set { SetProperty(ref _attackCommand, value, isNotifying: false); }
        }

        private ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
            set { SetProperty(ref _cancelCommand, value, isNotifying: false); }
        }

        private ICommand _viewCommand;
        public ICommand ViewCommand
        {
            get { return _viewCommand; }
            set { SetProperty(ref _viewCommand, value, isNotifying: false); }
        }

        private ICommand _speedUpCommand;
        public ICommand SpeedUpCommand
        {
            get { return _speedUpCommand; }
            set { SetProperty(ref _speedUpCommand, value, isNotifying: false); }
        }

        /// <summary>
        /// Rebuilds TravelInfo for the current Status; showCityName is true for MyList rows and
        /// false for AttackList rows. Waiting states get a fixed label, while marching and
        /// returning states consume one second and format the time left.
        /// </summary>
        public void UpdateCountDown(bool showCityName)
        {
            // 等待中 and 备战中 do not count down, so RemainSecond is left unchanged and the method
            // returns after setting the label.
            if (this.Status == CityAnimalStatus.等待中 || this.Status == CityAnimalStatus.备战中)
            {
                if (Status == CityAnimalStatus.等待中)
                {
                    TravelInfo = Status.ToString();
                }
                else if (Status == CityAnimalStatus.备战中)
                {
                    if (showCityName)
                    {
                        TravelInfo = Status.ToString() + this.CityName;
                    }
                    else
                    {
                        TravelInfo = Status.ToString();
                    }
                }
                return;
            }

            // Once the timer hits zero TravelInfo keeps its last text; nothing switches the status
            // here.
            if (RemainSecond <= 0) { return; }
            if (RemainSecond > 0)
            {
                // The decrement happens before formatting, so a row given 125 seconds first shows
                // "02:04".
                RemainSecond--;
                // Built from the already-decremented value; only the hours, minutes and seconds
                // parts are used in the formats below.
                TimeSpan t = TimeSpan.FromSeconds(RemainSecond);
                if (this.Status == CityAnimalStatus.行军中)
                {
                    // Above an hour the hours are shown too: 3700 becomes 3699 and shows
                    // "01:01:39抵达".
                    if (RemainSecond > 3600)
                    {
                        if (showCityName)
                        {
                            TravelInfo = (t.ToString(@"hh\:mm\:ss") + "抵达\n" + this.CityName);
                        }
                        else
                        {
                            TravelInfo = (t.ToString(@"hh\:mm\:ss") + "抵达");
                        }
                    }
                    else
                    {
                        if (showCityName)
                        {
                            TravelInfo = (t.ToString(@"mm\:ss") + "抵达\n" + this.CityName);
                        }
                        else
                        {
                            TravelInfo = (t.ToString(@"mm\:ss") + "抵达");
                        }
                    }
                }
                else if (this.Status == CityAnimalStatus.返回中)
                {
                    // Same hour threshold as for marching; with showCityName false a returning row
                    // reads e.g. "02:04后返回".
                    if (RemainSecond > 3600)
                    {
                        if (showCityName)
                        {
                            TravelInfo = (t.ToString(@"hh\:mm\:ss") + "从" + this.CityName + "返回");
                        }
                        else
                        {
                            TravelInfo = (t.ToString(@"hh\:mm\:ss") + "后返回");
                        }
                    }
                    else
                    {
                        if (showCityName)
                        {
                            TravelInfo = (t.ToString(@"mm\:ss") + "从" + this.CityName + "返回");
                        }
                        else
                        {
                            TravelInfo = (t.ToString(@"mm\:ss") + "后返回");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 城池详情页签
    /// </summary>
    public enum CityDetailPageTab : byte
    {
        /// <summary>
        /// ClickPageTab parses these names from strings, so renaming a value changes which tab name
        /// the view must pass.
        /// </summary>
        城池概况,
        我的武将,
        战报,
        /// <summary>
        /// ClickPageTab sends no request for this tab; it only changes PageTab.
        /// </summary>
        进攻条件,
    }

    private CityDetailPageTab _pageTab;
    public CityDetailPageTab PageTab
    {
        get { return _pageTab; }
        set { SetProperty(ref _pageTab, value); }
    }

    /// <summary>
    /// Set in OnStart; asks the server about units for the current city.
    /// </summary>
    private ICommand _viewCommand;
    public ICommand ViewCommand
    {
        get { return _viewCommand; }
        set { SetProperty(ref _viewCommand, value); }
    }

    /// <summary>
    /// Each listener added here has a matching removal in OnDisable, so the handlers run only while
    /// the object is enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_我的武将, this.On攻城战_我的武将);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_我的武将_更新, this.On攻城战_我的武将_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_进攻列表, this.On攻城战_进攻列表);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_进攻列表_删除, this.On攻城战_进攻列表_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_进攻列表_更新, this.On攻城战_进攻列表_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_进攻列表_添加, this.On攻城战_进攻列表_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_城池详情, this.On攻城战_城池详情);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_城池战报, this.On攻城战_城池战报);
        // Unity stops coroutines when the object is disabled, so the timer is restarted here; the
        // flag keeps it from starting before OnStart has run.
        if (_countDownStarted)
        {
            StartCoroutine(TimeCountDown());
        }
    }
    /// <summary>
    /// Mirrors OnEnable so that no handler on this view runs while it is disabled.
    /// </summary>
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_我的武将, this.On攻城战_我的武将);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_我的武将_更新, this.On攻城战_我的武将_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_进攻列表, this.On攻城战_进攻列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_进攻列表_删除, this.On攻城战_进攻列表_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_进攻列表_更新, this.On攻城战_进攻列表_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_进攻列表_添加, this.On攻城战_进攻列表_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_城池详情, this.On攻城战_城池详情);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_城池战报, this.On攻城战_城池战报);
        //皇城争霸
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_添加战报, this.On皇城争夺战_添加战报);
    }

    private void On皇城争夺战_添加战报(EventData response)
    {
    }

    /// <summary>
    /// Replaces the whole log with the list under key 1; each entry holds the battle id under key 1
    /// and the text under key 2.
    /// </summary>
    private void On攻城战_城池战报(EventData response)
    {
        LogList.Clear();
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(1, out IList citybattles);
        foreach (Dictionary<byte, object> v in citybattles)
        {
            v.TryReadDic(1, out ObjectId battleId);
            v.TryReadDic(2, out string content);
            var vm = new CityBattleLogViewModel() { Content = content, BattleId = battleId };
            // The lambda captures this row's vm, so a click sends the battle id of the row that
            // was clicked.
            vm.ClickCommand = new DelegateCommand(() =>
            {
                this.OnClickBattleLog(vm);
            });
            LogList.Add(vm);
        }
    }

    /// <summary>
    /// Asks the server for one battle's detail; the reply is not handled in this class.
    /// </summary>
    private void OnClickBattleLog(CityBattleLogViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_战报详情, new object[]
        {
            vm.BattleId
        });
    }

    /// <summary>
    /// 城池详情
    /// </summary>
    /// <param name="response"></param>
    private void On攻城战_城池详情(EventData response)
    {
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(1, out short cId);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(2, out CityStatus status);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(3, out short cityR);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(4, out string cAward);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(5, out string blueFaction);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(6, out short blueSecond);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(7, out string redFaction);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(8, out short redSecond);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(9, out string redAward);
        // Replies for a city other than the one stored by SetupCity, or any reply before a city is
        // set, are dropped, so quick city switches cannot mix data.
        if (_meta == null || _meta.Id != cId) { return; }
        Debug.LogFormat("城池详情,{0},{1} ", cId, cityR);
        this.CityStatus = status;
        this.CitySecond = cityR;
        this.CityAward = cAward;

        this.BlueFactionName = blueFaction;
        // The values read into blueSecond and redSecond are stored as the faction head counts.
        this.BlueFactionCount = blueSecond;
        this.RedFactionName = redFaction;
        this.RedFactionCount = redSecond;
        // Refreshes the strings at once instead of waiting for the next tick; this also takes one
        // second off the fresh CitySecond.
        this.UpdateCityCountDown();
    }

    private void UpdateCityCountDown()
    {
        // Lowered before formatting, so a reply of 90 seconds shows "开战倒计时:01:29".
        if (CitySecond > 0) { CitySecond--; }
        if (this.CityStatus == CityStatus.备战中)
        {
            this.RedFactionString = "无";
            this.BlueFactionString = "无";

            // Uses only the minutes and seconds parts of the time.
            TimeSpan t = TimeSpan.FromSeconds(CitySecond);
            this.CityStatusString = "开战倒计时:" + t.ToString(@"mm\:ss");
        }
        else if (this.CityStatus == CityStatus.开战中)
        {
            // With RedFactionName "A" and RedFactionCount 12 this reads "A(攻击方12人)".
            this.RedFactionString = RedFactionName + "(攻击方" + RedFactionCount + "人)";
            this.BlueFactionString = BlueFactionName + "(防守方" + BlueFactionCount + "人)";
            this.CityStatusString = "战斗中";
        }
    }

    /// <summary>
    /// Waits one second, ticks every row of both lists and the city timer, then starts a new copy
    /// of itself, so the timer keeps going until Unity stops coroutines on disable.
    /// </summary>
    IEnumerator TimeCountDown()
    {
        yield return new WaitForSeconds(1);
        // ToArray makes a snapshot, so a network handler that changes the list cannot break this
        // loop.
        foreach (var item in MyList.ToArray())
        {
            item.UpdateCountDown(true);
        }
        foreach (var item in AttackList.ToArray())
        {
            item.UpdateCountDown(false);
        }
        UpdateCityCountDown();

        // The new coroutine takes over the timing; the current one ends right after this line.
        StartCoroutine(TimeCountDown());
    }

    /// <summary>
    /// Static entry point; it works on the shared Instance, so only one city panel state exists at
    /// a time.
    /// </summary>
    public static void Show(short cityId)
    {
        Instance.SetupCity(cityId);
    }

    /// <summary>
    /// 城池meta
    /// </summary>
    private CityObject _meta;

    /// <summary>
    /// 显示此城池详情
    /// </summary>
    /// <param name="cityId"></param>
    private void SetupCity(short cityId)
    {
        // An unknown city id leaves _meta and the bound names unchanged and loads nothing.
        CityObject meta = MetaTable<CityObject>.ItemList.FirstOrDefault(p => p.Id == cityId);
        if (meta == null) { return; }
        this._meta = meta;
        this.CityName = _meta.Name;
        this.AwardContent = _meta.AwardContent;
        // 不论当前页面 如何 报名武将 都刷新数据
        if (View.IsVisible)
        {
            // The panel is already visible, so it only refreshes the overview data for the new
            // city.
            this.ClickPageTab(CityDetailPageTab.城池概况.ToString());
        }
        else
        {
            // Loading the node shows the panel; OnShowStart then requests the overview data.
            GraphNodeLoader.LoadNode("攻城战", "城池详情");
        }
    }

    /// <summary>
    /// The countdown coroutine is first started here. Unity stops coroutines when the object
    /// is disabled, so OnEnable starts it again once OnStart has run.
    /// </summary>
    private bool _countDownStarted;
    /// <summary>
    /// First start of the per-second timer; the flag tells OnEnable to restart it after any later
    /// disable.
    /// </summary>
    protected override void OnStart()
    {
        base.StartCoroutine(TimeCountDown());
        _countDownStarted = true;
        ViewCommand = new DelegateCommand(OnClickView);
    }
    /// <summary>
    /// Does nothing until a city has been set.
    /// </summary>
    private void OnClickView()
    {
        if (_meta == null) { return; }
        NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_查询动物, new object[]
        {
            _meta.Id,
        });
    }
    /// <summary>
    /// Sends only the unit id; the reply comes back through the MyList update event.
    /// </summary>
    private void OnClickCancel(AttackMemberViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_撤回, new object[]
        {
            vm.Id
        });
    }
    /// <summary>
    /// Sends the id of the city shown in the panel together with the unit id.
    /// </summary>
    private void OnClickAttack(AttackMemberViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_出战, new object[]
        {
            _meta.Id,
            vm.Id,
        });
    }
    /// <summary>
    /// Sends only the unit id.
    /// </summary>
    private void OnClickSpeedUp(AttackMemberViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_使用加速道具, new object[]
        {
            vm.Id
        });
    }

    /// <summary>
    /// Each time the panel starts to show, it opens on the overview tab and requests its data.
    /// </summary>
    protected override void OnShowStart()
    {
        this.ClickPageTab(CityDetailPageTab.城池概况.ToString());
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

    /// <summary>
    /// Takes the tab name as a string; a name that does not parse falls back to 城池概况. The server's
    /// replies arrive later through the handlers registered in OnEnable.
    /// </summary>
    public void ClickPageTab(string tabName)
    {
        if (Enum.TryParse(tabName, out CityDetailPageTab t))
        {
            this.PageTab = t;
        }
        else
        {
            this.PageTab = CityDetailPageTab.城池概况;
        }
        if (this.PageTab == CityDetailPageTab.城池概况)
        {
            // Only the overview branch checks for a missing city before sending.
            if (this._meta == null)
            {
                Debug.LogErrorFormat("城池meta为空");
                return;
            }
            // Two requests: the attacking units list and the city detail; their replies fill
            // AttackList and the overview properties.
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_进攻列表, new object[]
            {
                this._meta.Id,
            });
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_城池详情, new object[]
            {
                this._meta.Id,
            });
        }
        else if (this.PageTab == CityDetailPageTab.我的武将)
        {
            // Sends no city id, so the reply lists the player's units whatever city they are bound
            // for.
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_我的武将, new object[] { });

        }
        else if (this.PageTab == CityDetailPageTab.战报)
        {
            // Asks for this city's battle log; the reply replaces LogList.
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_战报列表, new object[]
            {
                _meta.Id
            });
        }
    }

    private void OnClickCityDetail()
    {
    }

    /// <summary>
    /// Rebuilds MyList from the list under key 1. Rows whose model id is not in the meta table are
    /// skipped; an unknown city id still adds the row without a city name.
    /// </summary>
    private void On攻城战_我的武将(EventData response)
    {
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(1, out IList attacks);
        this.MyList.Clear();
        // Change events are paused while rows are added, and a single notification is raised at
        // the end.
        this.MyList.IsNotifying = false;
        foreach (Dictionary<byte, object> v in attacks)
        {
            v.TryReadDic(1, out MongoDB.Bson.ObjectId animalId);
            v.TryReadDic(2, out short mId);
            v.TryReadDic(3, out string animalName);
            v.TryReadDic(4, out Hope.Common.Meta.Model.CityAnimalStatus status);
            v.TryReadDic(5, out short cytId);
            v.TryReadDic(6, out short rSecond);
            v.TryReadDic(7, out byte star);
            v.TryReadDic(8, out int power);

            CityObject cityMeta = MetaTable<CityObject>.ItemList.FirstOrDefault(p => p.Id == cytId);
            ModelObject model = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == mId);
            if (model == null) { continue; }
            GameLog.Info("我的武将 {0},{1}", animalName, model.Name);
            var vm = new AttackMemberViewModel(star, power)
            {
                Id = animalId,
                AnimalName = animalName,
                Status = status
            };

            if (cityMeta != null)
            {
                vm.CityMeta = cityMeta;
                vm.CityName = cityMeta.Name;
            }

            vm.ModelName = model.Name;
            vm.ModelMeta = model;
            vm.RemainSecond = rSecond;
            vm.AttackCommand = new DelegateCommand(() =>
            {
                this.OnClickAttack(vm);
            });
            vm.CancelCommand = new DelegateCommand(() =>
            {
                this.OnClickCancel(vm);
            });
            // Bound to the panel's city, not the unit's own, like the panel's ViewCommand.
            vm.ViewCommand = new DelegateCommand(this.OnClickView);
            vm.SpeedUpCommand = new DelegateCommand(() =>
            {
                this.OnClickSpeedUp(vm);
            });
            // Gives the row its first TravelInfo right away; this also takes one second off
            // RemainSecond if the unit is moving.
            vm.UpdateCountDown(true);
            this.MyList.Add(vm);
        }
        this.MyList.IsNotifying = true;
        // A single Add notification covering the whole list replaces the per-row events paused
        // above.
        this.MyList.NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.MyList));
    }

    /// <summary>
    /// Patches one MyList row by unit id; unknown ids are ignored.
    /// </summary>
    private void On攻城战_我的武将_更新(EventData response)
    {
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(1, out MongoDB.Bson.ObjectId animalId);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(2, out Hope.Common.Meta.Model.CityAnimalStatus animalStatus);
        AttackMemberViewModel vm = MyList.FirstOrDefault(p => p.Id == animalId);
        if (vm == null) { return; }
        vm.Status = animalStatus;
        // For 等待中 the reply carries no city or time, so the row keeps its previous city and
        // RemainSecond.
        if (animalStatus == CityAnimalStatus.等待中) { return; }
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(3, out short cities);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(4, out short rSecond);
        CityObject cityMeta = MetaTable<CityObject>.ItemList.FirstOrDefault(p => p.Id == cities);
        if (cityMeta != null)
        {
            vm.CityMeta = cityMeta;
            vm.CityName = cityMeta.Name;
        }
        vm.RemainSecond = rSecond;
        vm.UpdateCountDown(true);
    }

    /// <summary>
    /// Rebuilds AttackList from key 1; rows whose model id is not in the meta table are dropped.
    /// </summary>
    private void On攻城战_进攻列表(EventData response)
    {
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(1, out IList aClist);
        Debug.LogFormat("On攻城战_进攻列表 " + aClist.Count);
        this.AttackList.Clear();
        this.AttackList.IsNotifying = false;
        foreach (Dictionary<byte, object> v in aClist)
        {
            v.TryReadDic(1, out MongoDB.Bson.ObjectId animalId);
            v.TryReadDic(2, out short mId);
            v.TryReadDic(3, out Hope.Common.Meta.Model.CityAnimalStatus status);
            v.TryReadDic(4, out short rs);
            v.TryReadDic(5, out string anName);
            v.TryReadDic(6, out string faName);
            v.TryReadDic(7, out string ownerName);
            //星级
            v.TryReadDic(8, out byte star);
            v.TryReadDic(9, out int power);

            ModelObject model = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == mId);
            if (model != null)
            {
                // Level is given a fixed value here and in the add and update handlers; CityMeta
                // and the button commands are not set for these rows.
                var vm = new AttackMemberViewModel(star, power) { ModelName = model.Name, AnimalName = anName, OwnerName = ownerName, FactionName = faName, Level = 80, Id = animalId };
                vm.Status = status;
                vm.RemainSecond = rs;
                AttackList.Add(vm);
                // The row is already in the list, so the text set here is read when the final
                // notification below refreshes the view.
                vm.UpdateCountDown(false);
            }
        }
        this.AttackList.IsNotifying = true;
        this.AttackList.NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.AttackList));
    }

    /// <summary>
    /// Appends one attacking unit at the end of AttackList; the position under key 2 is read but
    /// not used here.
    /// </summary>
    private void On攻城战_进攻列表_添加(EventData response)
    {
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(1, out MongoDB.Bson.ObjectId animalId);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(2, out short position);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(3, out short mId);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(4, out Hope.Common.Meta.Model.CityAnimalStatus status);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(5, out short rs);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(6, out string aName);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(7, out string faName);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(8, out string ownerName);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(9, out byte star);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(10, out int power);
        ModelObject model = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == mId);
        if (model == null) { return; }
        // The star read from the response is passed to the constructor and kept.
        var vm = new AttackMemberViewModel(star, power) { ModelName = model.Name, AnimalName = aName, OwnerName = ownerName, FactionName = faName, Level = 80, Id = animalId };
        vm.Status = status;
        vm.RemainSecond = rs;
        AttackList.Add(vm);
        vm.UpdateCountDown(false);
    }

    /// <summary>
    /// Swaps one AttackList row for a new one at the given position. The names carry over from the
    /// removed row; if no row had that id they are null. An unknown model id leaves the old row
    /// removed with nothing in its place.
    /// </summary>
    private void On攻城战_进攻列表_更新(EventData response)
    {
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(1, out MongoDB.Bson.ObjectId animalId);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(2, out short position);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(3, out short mId);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(4, out Hope.Common.Meta.Model.CityAnimalStatus status);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(5, out short rs);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(6, out byte star);
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(7, out int power);
        //先删除
        AttackMemberViewModel vm = this.AttackList.FirstOrDefault(p => p.Id == animalId);
        if (vm != null) { AttackList.Remove(vm); }
        //重新生成

        ModelObject model = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == mId);
        if (model == null) { return; }

        // Star keeps the value from the response, as in the add handler.
        var z = new AttackMemberViewModel(star, power) { ModelName = model.Name, AnimalName = vm?.AnimalName, OwnerName = vm?.OwnerName, FactionName = vm?.FactionName, Level = 80, Id = animalId };
        z.Status = status;
        z.RemainSecond = rs;
        // The position comes from the server and is used as the index after the old row has been
        // removed.
        AttackList.Insert(position, z);
        z.UpdateCountDown(false);
        Debug.LogFormat("On攻城战_进攻列表_更新 {0},{1},{2},{3},{4}", animalId, position, mId, status, rs);
    }

    /// <summary>
    /// Removes the row with the given unit id; an unknown id changes nothing.
    /// </summary>
    private void On攻城战_进攻列表_删除(EventData response)
    {
        ((Dictionary<byte, object>)response.Parameters).TryReadDic(1, out ObjectId animalId);
        AttackMemberViewModel vm = this.AttackList.FirstOrDefault(p => p.Id == animalId);
        if (vm != null) { AttackList.Remove(vm); }
        Debug.LogFormat("On攻城战_进攻列表_删除 {0}", animalId);
    }
}
