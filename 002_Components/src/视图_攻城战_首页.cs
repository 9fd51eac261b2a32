/*
 * Drives a siege-war home screen: it listens for server sub-events while enabled, turns each
 * response's byte-keyed dictionaries into bindable item view models, and sends operation requests
 * when tabs, cities or positions are clicked. Showing the screen calls ClickPageTab with the
 * remembered tab, which picks one request; the matching handler then clears and rebuilds the list
 * it owns. Commands on each item are delegates that capture that item, so a click reports back to
 * a handler with the right city, player or position. A per-second coroutine advances each held
 * city's hold-time text. Assigning a position takes three steps in order: OnClickAssign checks
 * that the local hero is king and fills SelectedPosition, OnClickPlayer picks the target, and
 * 确认分配官职 sends both ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

/// <summary>
/// Bindable state lives in SetProperty-backed properties and observable lists, so the UI bound to
/// them updates when the network handlers change or rebuild items.
/// </summary>
public class 视图_攻城战_首页 : BaseViewModel<视图_攻城战_首页>
{
    /// <summary>
    /// One row of a city's ranking. It is filled from keys 1, 3, 4, 5 and 6 of each ranking entry.
    /// AnimalAmount and Percent are bytes, so they only hold 0 to 255.
    /// </summary>
    public class PowerRankItemViewModel : BindableObject
    {
        private string _playerName;
        private byte _animalAmount;
        private int _totalPower;
        private byte _percent;
        private int _score;

        public string PlayerName
        {
            get => _playerName;
            set => this.SetProperty(ref _playerName, value);
        }

        public byte AnimalAmount
        {
            get => _animalAmount;
            set => this.SetProperty(ref _animalAmount, value);
        }

        public int TotalPower
        {
            get => _totalPower;
            set => this.SetProperty(ref _totalPower, value);
        }

        public byte Percent
        {
            get => _percent;
            set => this.SetProperty(ref _percent, value);
        }

        public int Score
        {
            get => _score;
            set => this.SetProperty(ref _score, value);
        }
    }

    /// <summary>
    /// One city card. It joins the static CityObject metadata with the live server state. Meta is
    /// kept so that the card's commands can send Meta.Id back to the server.
    /// </summary>
    public class CityItemViewModel : BindableObject
    {
        public CityObject Meta;
        private string _name;
        private string _awardContent;
        private string _factionName;
        private string _masterName;
        private CityStatus _cityStatus;
        private CityCategoryTypeCode _category;
        private string _cityAward;
        private string _sprite;
        private ICommand _clickCommand;
        private ICommand _getAwardCommand;
        private ICommand _rankListCommand;
        private bool _isMaster;
        /// <summary>
        /// Plain field with no change notification. CountDown advances it once per second and
        /// writes the formatted text to StaySecond. It starts at 0 for every rebuilt card because
        /// the handler creates a new instance each time.
        /// </summary>
        public int StaySecondValue;
        private string _staySecond;
        private int _dynamicScore;
        private int _extScore;

        /// <summary>
        /// Copies only the static metadata. The owner, status, award and score fields are set
        /// afterwards by the handler that builds the card.
        /// </summary>
        public CityItemViewModel(CityObject meta)
        {
            Meta = meta;
            Name = meta.Name;
            Category = meta.Category;
            Sprite = meta.Icon;
            AwardContent = meta.AwardContent;
        }

        public string Name
        {
            get => _name;
            set => this.SetProperty(ref _name, value);
        }

        public string AwardContent
        {
            get => _awardContent;
            set => this.SetProperty(ref _awardContent, value);
        }

        public string FactionName
        {
            get => _factionName;
            set => this.SetProperty(ref _factionName, value);
        }

        public string MasterName
        {
            get => _masterName;
            set => this.SetProperty(ref _masterName, value);
        }

        public CityStatus CityStatus
        {
            get => _cityStatus;
            set => this.SetProperty(ref _cityStatus, value);
        }

        public CityCategoryTypeCode Category
        {
            get => _category;
            set => this.SetProperty(ref _category, value);
        }

        public string CityAward
        {
            get => _cityAward;
            set => this.SetProperty(ref _cityAward, value);
        }

        public string Sprite
        {
            get => _sprite;
            set => this.SetProperty(ref _sprite, value);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => this.SetProperty(ref _clickCommand, value);
        }

        public ICommand GetAwardCommand
        {
            get => _getAwardCommand;
            set => this.SetProperty(ref _getAwardCommand, value);
        }

        public ICommand RankListCommand
        {
            get => _rankListCommand;
            set => this.SetProperty(ref _rankListCommand, value);
        }

        public bool IsMaster
        {
            get => _isMaster;
            set => this.SetProperty(ref _isMaster, value);
        }

        public string StaySecond
        {
            get => _staySecond;
            set => this.SetProperty(ref _staySecond, value);
        }

        public int DynamicScore
        {
            get => _dynamicScore;
            set => this.SetProperty(ref _dynamicScore, value);
        }

        public int ExtScore
        {
            get => _extScore;
            set => this.SetProperty(ref _extScore, value);
        }
    }

    /// <summary>
    /// Office slot for display. KingVm and SelectedPosition are single instances that are refilled
    /// through Setup, while list entries are built fresh for each response.
    /// </summary>
    public class OfficialPositionViewModel : BindableObject
    {
        public PlayerOfficialPositionItemEntity Entity;
        public OfficialPositionObject Meta;
        private string _sprite;
        private string _modelName;
        private string _playerName;
        private string _positionName;
        private string _positionDesc;
        private int _battleId;
        private int _level;
        private long _power;
        private string _factionName;
        private bool _isAssigned;
        private ICommand _assignCommand;

        /// <summary>
        /// IsAssigned is true when the entity's PlayerId is not ObjectId.Empty. An empty slot gets
        /// only its name and description, and the player, model and power fields are left as they
        /// were. A reused instance therefore keeps those fields from its last assigned Setup.
        /// </summary>
        public void Setup(PlayerOfficialPositionItemEntity entity, OfficialPositionObject meta)
        {
            Entity = entity;
            IsAssigned = entity.PlayerId != ObjectId.Empty;
            Meta = meta;
            PositionName = Meta.Name;
            PositionDesc = meta.Desc;
            if (IsAssigned)
            {
                // The model is looked up by ModelId. If it is not found, Setup logs and returns,
                // so IsAssigned stays true while the sprite and player fields are not refreshed.
                var model = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == entity.ModelId);
                if (model == null)
                {
                    Debug.LogErrorFormat("模型不存在:" + entity.ModelId);
                    return;
                }

                Sprite = model.IconPrefab;

                ModelName = model.Name;
                PlayerName = entity.PlayerName;
                FactionName = entity.FactionName;
                Level = entity.Level;
                BattleId = entity.BattleId;
                Power = entity.Power;
            }
        }

        public string Sprite
        {
            get => _sprite;
            set => this.SetProperty(ref _sprite, value);
        }

        public string ModelName
        {
            get => _modelName;
            set => this.SetProperty(ref _modelName, value);
        }

        public string PlayerName
        {
            get => _playerName;
            set => this.SetProperty(ref _playerName, value);
        }

        public string PositionName
        {
            get => _positionName;
            set => this.SetProperty(ref _positionName, value);
        }

        public string PositionDesc
        {
            get => _positionDesc;
            set => this.SetProperty(ref _positionDesc, value);
        }

        public int BattleId
        {
            get => _battleId;
            set => this.SetProperty(ref _battleId, value);
        }

        public int Level
        {
            get => _level;
            set => this.SetProperty(ref _level, value);
        }

        public long Power
        {
            get => _power;
            set => this.SetProperty(ref _power, value);
        }

        public string FactionName
        {
            get => _factionName;
            set => this.SetProperty(ref _factionName, value);
        }

        public bool IsAssigned
        {
            get => _isAssigned;
            set => this.SetProperty(ref _isAssigned, value);
        }

        public ICommand AssignCommand
        {
            get => _assignCommand;
            set => this.SetProperty(ref _assignCommand, value);
        }
    }

    /// <summary>
    /// Candidate player for an office. PlayerId is the id sent on confirmation, and Selected is the
    /// highlight that OnClickPlayer keeps on a single row.
    /// </summary>
    public class PlayerBaseViewModel : BindableObject
    {
        public ObjectId PlayerId;
        private string _factionName;
        private string _playerName;
        private string _sprite;
        private ICommand _clickCommand;
        private bool _selected;

        public string FactionName
        {
            get => _factionName;
            set => this.SetProperty(ref _factionName, value);
        }

        public string PlayerName
        {
            get => _playerName;
            set => this.SetProperty(ref _playerName, value);
        }

        public string Sprite
        {
            get => _sprite;
            set => this.SetProperty(ref _sprite, value);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => this.SetProperty(ref _clickCommand, value);
        }

        public bool Selected
        {
            get => _selected;
            set => this.SetProperty(ref _selected, value);
        }
    }

    /// <summary>
    /// CityList has no setter, so handlers and CountDown always work on this one instance, which is
    /// cleared and refilled. The other lists are also changed in place by their handlers.
    /// </summary>
    public ObservableList<CityItemViewModel> CityList { get; } = new ObservableList<CityItemViewModel>();
    public ObservableList<PowerRankItemViewModel> PowerRankList { get; set; } = new ObservableList<PowerRankItemViewModel>();
    public ObservableList<OfficialPositionViewModel> PositiveOfficialPositionList { get; set; } = new ObservableList<OfficialPositionViewModel>();
    public ObservableList<OfficialPositionViewModel> NegativeOfficialPositionList { get; set; } = new ObservableList<OfficialPositionViewModel>();
    public ObservableList<OfficialPositionViewModel> KingList { get; set; } = new ObservableList<OfficialPositionViewModel>();
    public ObservableList<PlayerBaseViewModel> PlayerList { get; set; } = new ObservableList<PlayerBaseViewModel>();
    /// <summary>
    /// Filled by the 王城信息 handler from the entry whose position type is 王城. OnClickAssign compares
    /// its Entity.PlayerId with the hero id. Entity stays null until the first Setup.
    /// </summary>
    public OfficialPositionViewModel KingVm { get; set; } = new OfficialPositionViewModel();
    /// <summary>
    /// Holds the position chosen through OnClickAssign. 确认分配官职 reads its Entity.PositionId, so it
    /// must have been set up before a confirmation.
    /// </summary>
    public OfficialPositionViewModel SelectedPosition { get; set; } = new OfficialPositionViewModel();

    /// <summary>
    /// Registers a handler for each of eight sub-event codes. OnDisable removes the same pairs, so
    /// responses that arrive while the object is disabled are not processed. Keep both lists in
    /// step when adding a code.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_城池列表, On攻城战_城池列表);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_城池列表_更新, On攻城战_城池列表_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_王城信息, On攻城战_王城信息);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_历届国王, On攻城战_历届国王);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_分配官职_人员列表, On攻城战_分配官职_人员列表);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_领取奖励, On攻城战_领取奖励);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_占城武将战力排名, On攻城战_占城武将战力排名);
        NetworkFactory.AddSubEventListener(SubEventCode.货币_更新, 货币_更新);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_城池列表, On攻城战_城池列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_城池列表_更新, On攻城战_城池列表_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_王城信息, On攻城战_王城信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_历届国王, On攻城战_历届国王);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_分配官职_人员列表, On攻城战_分配官职_人员列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_领取奖励, On攻城战_领取奖励);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_占城武将战力排名, On攻城战_占城武将战力排名);
        NetworkFactory.RemoveSubEventListener(SubEventCode.货币_更新, 货币_更新);
    }

    /// <summary>
    /// Deserializes the currency payload and formats only its Power value into display text. The
    /// colour that FormatMoney returns is not used.
    /// </summary>
    private void 货币_更新(ExitGames.Client.Photon.EventData response)
    {
        var currency = new CurrencyEntity();
        NetworkDataContract<CurrencyEntity>.Deserialize(response.Parameters, currency);
        GameUtils.FormatMoney(currency.Power, out var str, out var color);
        Power = str;
        Debug.LogFormat("货币_更新 is -------- " + Power);
    }

    private string _power;

    /// <summary>
    /// 战力
    /// </summary>
    public string Power
    {
        get { return _power; }
        set { this.SetProperty(ref _power, value); }
    }

    /// <summary>
    /// 向上滑动
    /// </summary>
    public void 向上滑动()
    {
        // The four swipe methods only pop a bubble message that names the direction.
        视图_冒泡消息.ShowMessage("向上滑动");
    }

    /// <summary>
    /// 向下滑动
    /// </summary>
    public void 向下滑动()
    {
        视图_冒泡消息.ShowMessage("向下滑动");
    }

    /// <summary>
    /// 向左滑动
    /// </summary>
    public void 向左滑动()
    {
        视图_冒泡消息.ShowMessage("向左滑动");
    }

    /// <summary>
    /// 向右滑动
    /// </summary>
    public void 向右滑动()
    {
        视图_冒泡消息.ShowMessage("向右滑动");
    }


    /// <summary>
    /// A claim response re-requests the current tab by passing PageTab through its own name, so the
    /// visible list reloads with the post-claim state.
    /// </summary>
    void On攻城战_领取奖励(ExitGames.Client.Photon.EventData response)
    {
        ClickPageTab(PageTab.ToString());
    }

    /// <summary>
    /// Opens the ranking view on a fixed ranking type.
    /// </summary>
    public void 查看排名()
    {
        视图_排行榜.Show(视图_排行榜.RankTypeCode.帮战积分榜);
    }

    /// <summary>
    /// Patches a single existing city card in place. Keys 1 to 11 use the same layout as an entry
    /// in the full city list, but the scores under keys 12 and 13 are not read here.
    /// </summary>
    void On攻城战_城池列表_更新(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out short cityId);
        GameUtils.TryReadDic(response.Parameters, 2, out CityStatus status);
        GameUtils.TryReadDic(response.Parameters, 3, out short currentAward);
        GameUtils.TryReadDic(response.Parameters, 4, out string currentAwardContent);
        GameUtils.TryReadDic(response.Parameters, 5, out string currentAwardQuery);
        GameUtils.TryReadDic(response.Parameters, 6, out short lastAward);
        GameUtils.TryReadDic(response.Parameters, 7, out string lastAwardContent);
        GameUtils.TryReadDic(response.Parameters, 8, out short someAward);
        GameUtils.TryReadDic(response.Parameters, 9, out string cityMasterFactionName);
        // 城主Id
        GameUtils.TryReadDic(response.Parameters, 10, out ObjectId masterId);
        // 城主名称
        GameUtils.TryReadDic(response.Parameters, 11, out string cityMasterName);
        // Nothing changes if the id is unknown to the city meta table or is not in CityList. An
        // update for a city on a tab that is not loaded is therefore dropped.
        var meta = MetaTable<CityObject>.ItemList.FirstOrDefault(p => p.Id == cityId);
        if (meta == null)
            return;
        var city = CityList.FirstOrDefault(p => p.Meta.Id == cityId);
        if (city == null)
            return;

        city.CityAward = currentAwardContent;
        // A null or empty owner faction is replaced with a fixed placeholder label.
        city.FactionName = string.IsNullOrEmpty(cityMasterFactionName) ? "无人占领" : cityMasterFactionName;
        city.CityStatus = status;
        city.MasterName = cityMasterName;
        // IsMaster is true only when the owner's ObjectId equals the local hero's id.
        city.IsMaster = masterId == HeroManager.Id;
        Debug.LogFormat("On攻城战_城池列表_更新 for {0},{1}", meta.Name, city.CityStatus);
    }

    /// <summary>
    /// 领取帮战奖励
    /// </summary>
    public void 领取帮战奖励()
    {
        // Looks up the activity by its exact name. If no activity matches, nothing is sent;
        // otherwise its id is sent with the fixed argument 188.
        var activity = MetaTable<ActivityObject>.ItemList.FirstOrDefault(
            p => p.Name == "帮派攻城战");
        if (activity != null)
        {
            NetworkFactory.InvokeActivityMenu(activity.Id, 188);
        }
    }

    /// <summary>
    /// Replaces the whole city list. Each element under key 1 must be a Dictionary&lt;byte,
    /// object&gt;, or the foreach cast throws. Ids missing from the city meta table are skipped.
    /// New cards also reset every hold timer to 0.
    /// </summary>
    void On攻城战_城池列表(ExitGames.Client.Photon.EventData response)
    {
        Debug.LogFormat("On攻城战_城池列表");
        CityList.Clear();
        GameUtils.TryReadDic(response.Parameters, 1, out IList cityList);
        Debug.LogFormat("cityList is " + cityList.Count);
        foreach (Dictionary<byte, object> item in cityList)
        {
            GameUtils.TryReadDic(item, 1, out short cityId);
            GameUtils.TryReadDic(item, 2, out CityStatus status);
            GameUtils.TryReadDic(item, 3, out short currentAward);
            GameUtils.TryReadDic(item, 4, out string currentAwardContent);
            GameUtils.TryReadDic(item, 5, out string currentAwardQuery);
            GameUtils.TryReadDic(item, 6, out short lastAward);
            GameUtils.TryReadDic(item, 7, out string lastAwardContent);
            GameUtils.TryReadDic(item, 8, out short someAward);
            GameUtils.TryReadDic(item, 9, out string cityMasterFactionName);
            // 城主Id
            GameUtils.TryReadDic(item, 10, out ObjectId masterId);
            // 城主名称
            GameUtils.TryReadDic(item, 11, out string cityMasterName);
            //动态积分
            GameUtils.TryReadDic(item, 12, out int dynamicScore);
            //占城积分
            GameUtils.TryReadDic(item, 13, out int extScore);

            var meta = MetaTable<CityObject>.ItemList.FirstOrDefault(p => p.Id == cityId);
            if (meta != null)
            {
                var vm = new CityItemViewModel(meta);
                vm.CityAward = currentAwardContent;
                vm.FactionName = string.IsNullOrEmpty(cityMasterFactionName) ? "无人占领" : cityMasterFactionName;
                vm.MasterName = cityMasterName;
                vm.CityStatus = status;
                vm.IsMaster = masterId == HeroManager.Id;
                vm.DynamicScore = dynamicScore;
                vm.ExtScore = extScore;
                // Each command captures its own card, so a click acts on that city even after
                // other cards are added.
                vm.ClickCommand = new DelegateCommand(() =>
                {
                    OnClickCityItem(vm);
                });
                vm.GetAwardCommand = new DelegateCommand(() =>
                {
                    OnClickGetAward(vm);
                });
                vm.RankListCommand = new DelegateCommand(() => { OnClickRankList(vm); });
                CityList.Add(vm);
            }
        }
    }

    private bool _showRankList;

    /// <summary>
    /// Shows the ranking panel. The ranking handler sets it to true and 关闭守将排行界面 sets it back to
    /// false.
    /// </summary>
    public bool ShowRankList
    {
        get { return _showRankList; }
        set { this.SetProperty(ref _showRankList, value); }
    }


    //排行榜
    void On攻城战_占城武将战力排名(ExitGames.Client.Photon.EventData response)
    {
        // Appends rows without clearing. OnClickRankList clears PowerRankList before sending the
        // request, so rows from two quick requests can both end up in the list. Key 2 of each
        // entry is not read.
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);
        Debug.LogFormat("receive ran list {0}",list.Count);
        foreach (Dictionary<byte, object> dicTemp in list)
        {
            //玩家姓名
            GameUtils.TryReadDic(dicTemp, 1, out string playerName);
            //武将总个数
            GameUtils.TryReadDic(dicTemp, 3, out byte count);
            //总战力
            GameUtils.TryReadDic(dicTemp, 4, out int totalPower);
            //匹配度
            GameUtils.TryReadDic(dicTemp, 5, out byte percent);
            //积分
            GameUtils.TryReadDic(dicTemp, 6, out int score);

            var vm = new PowerRankItemViewModel();
            vm.PlayerName = playerName;
            vm.AnimalAmount = count;
            vm.TotalPower = totalPower;
            vm.Percent = percent;
            vm.Score = score;
            PowerRankList.Add(vm);
        }

        ShowRankList = true;
    }

    /// <summary>
    /// Empties the ranking list first, then asks the server for the ranking of this city's Meta.Id.
    /// The rows arrive in On攻城战_占城武将战力排名.
    /// </summary>
    void OnClickRankList(CityItemViewModel vm)
    {
        Debug.LogFormat("click ran list " + vm.Name);
        PowerRankList.Clear();
        NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_占城武将战力排名, vm.Meta.Id); // 请求数据
    }

    public void 关闭守将排行界面()
    {
        ShowRankList = false;
    }

    /// <summary>
    /// Sends a claim for this city's id. The response handler then reloads the current tab.
    /// </summary>
    void OnClickGetAward(CityItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_领取奖励, vm.Meta.Id);
    }

    void OnClickCityItem(CityItemViewModel vm)
    {
        视图_攻城战_城池详情.Show(vm.Meta.Id);
    }

    /// <summary>
    /// Backing type is byte, and the first member (王城) is the default tab. ClickPageTab parses
    /// member names from strings, so renaming a member changes which strings the UI must pass.
    /// </summary>
    public enum CityPageTab : byte
    {
        王城,
        凉州,
        扬州,
        益州,
        冀州,
        我的地盘,
        历届国王,
        分配官职_帮派成员列表,
        分配官职_全服前50
    }

    private CityPageTab _pageTab;

    public CityPageTab PageTab
    {
        get => _pageTab;
        set => this.SetProperty(ref _pageTab, value);
    }

    /// <summary>
    /// Parses the name with Enum.TryParse, which is case-sensitive and also accepts numeric
    /// strings: "2" gives 扬州. Any string that fails to parse falls back to 王城, which sends the 王城信息
    /// request. The region argument does not follow enum order: 扬州 sends 1, 益州 2, 冀州 3 and 凉州 4. Do
    /// not replace the chain with a cast.
    /// </summary>
    public void ClickPageTab(string tabName)
    {
        if (Enum.TryParse(tabName, out CityPageTab tab))
        {
            PageTab = tab;
        }
        else
        {
            PageTab = CityPageTab.王城;
        }

        if (PageTab == CityPageTab.凉州)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_城池列表, (byte)4);
        }
        else if (PageTab == CityPageTab.冀州)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_城池列表, (byte)3);
        }
        else if (PageTab == CityPageTab.扬州)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_城池列表, (byte)1);
        }
        else if (PageTab == CityPageTab.益州)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_城池列表, (byte)2);
        }
        else if (PageTab == CityPageTab.我的地盘)
        {
            // 我的地盘 sends the 城池列表_更新 operation with no argument.
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_城池列表_更新);
        }
        else if (PageTab == CityPageTab.王城)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_王城信息);
        }
        else if (PageTab == CityPageTab.分配官职_帮派成员列表)
        {
            // Argument 0 asks for faction members and 1 for the server-wide top list. Both
            // responses go to On攻城战_分配官职_人员列表.
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_分配官职_人员列表,
                (byte)0);
        }
        else if (PageTab == CityPageTab.分配官职_全服前50)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_分配官职_人员列表,
                (byte)1);
        }
        else if (PageTab == CityPageTab.历届国王)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_历届国王);
        }
    }

    private MEC.CoroutineHandle _coroutineHandle;

    /// <summary>
    /// Starts the hold-time ticker with Unity's StartCoroutine. OnDestroy stops every coroutine on
    /// this behaviour, which ends the loop.
    /// </summary>
    protected override void OnStart()
    {
        StartCoroutine(CountDown());
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Runs until it is stopped. WaitForSeconds uses scaled time, so pausing Time.timeScale also
    /// pauses the timers. Each tick iterates a ToArray copy, so CityList can change between ticks
    /// without breaking the enumeration.
    /// </summary>
    IEnumerator CountDown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            foreach (var item in CityList.ToArray())
            {
                // A value of 86400 or more is frozen. A city with an owner counts up, and a city
                // without one resets to 0. For example, 3599 becomes 3600 and shows "01:00:00".
                // 86399 becomes 86400, shows "24:00:00" and is skipped from then on.
                if (item.StaySecondValue < 86400)
                {
                    if (!string.IsNullOrEmpty(item.MasterName))
                        item.StaySecondValue++;
                    else
                    {
                        item.StaySecondValue = 0;
                    }

                    if (item.StaySecondValue < 86400)
                    {
                        TimeSpan t1 = TimeSpan.FromSeconds(item.StaySecondValue);
                        item.StaySecond = t1.ToString(@"hh\:mm\:ss");
                    }
                    else
                        item.StaySecond = "24:00:00";
                }
            }
        }
    }

    /// <summary>
    /// Every show re-requests the remembered tab, which is still the previous tab when the screen
    /// reopens, and asks for a currency update to refresh Power.
    /// </summary>
    protected override void OnShowStart()
    {
        ClickPageTab(PageTab.ToString());
        NetworkFactory.SendOperationEvent(OperationEventCode.货币_更新);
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

    private bool _hasTargetPlayer;

    /// <summary>
    /// Rebuilds the candidate list and clears HasTargetPlayer so confirmation waits for a new pick.
    /// Entries whose ModelId is not in the model table are logged and skipped.
    /// </summary>
    void On攻城战_分配官职_人员列表(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);
        Debug.LogFormat("On攻城战_分配官职_人员列表 : " + list.Count);
        HasTargetPlayer = false;
        PlayerList.Clear();
        foreach (Dictionary<byte, object> item in list)
        {
            var playerItem = new PlayerBaseInfo();
            NetworkDataContract<PlayerBaseInfo>.Deserialize(item, playerItem);
            var modelObject = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == playerItem.ModelId);
            if (modelObject == null)
            {
                Debug.LogErrorFormat("未找到模型:" + playerItem.ModelId);
                continue;
            }

            var vm = new PlayerBaseViewModel()
            {
                Sprite = modelObject.IconPrefab,
                FactionName = playerItem.FactionName,
                PlayerId = playerItem.PlayerId,
                PlayerName = playerItem.PlayerName
            };
            vm.ClickCommand = new DelegateCommand(() => { OnClickPlayer(vm); });
            PlayerList.Add(vm);
        }
    }

    /// <summary>
    /// Single selection: it clears every Selected flag, then highlights the clicked player and
    /// records it for confirmation.
    /// </summary>
    void OnClickPlayer(PlayerBaseViewModel vm)
    {
        _selectedPlayer = vm;
        foreach (var playerViewModel in PlayerList)
        {
            playerViewModel.Selected = false;
        }

        _selectedPlayer.Selected = true;
        HasTargetPlayer = true;
    }

    private PlayerBaseViewModel _selectedPlayer;

    /// <summary>
    /// 确认分配官职
    /// </summary>
    public void 确认分配官职()
    {
        // Sends only when a player has been picked. It pairs that PlayerId with the PositionId
        // that OnClickAssign copied into SelectedPosition.
        if (_selectedPlayer != null)
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_分配官职, _selectedPlayer.PlayerId,
                SelectedPosition.Entity.PositionId);
    }

    /// <summary>
    /// Tells the UI whether a candidate is picked. It is set by OnClickPlayer and reset whenever
    /// the candidate list is reloaded.
    /// </summary>
    public bool HasTargetPlayer
    {
        get => _hasTargetPlayer;
        set => this.SetProperty(ref _hasTargetPlayer, value);
    }

    /// <summary>
    /// Sends the salary claim with no argument.
    /// </summary>
    public void 领取工资()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_领取工资);
    }

    /// <summary>
    /// Clears the positive and negative lists, but KingVm is only refilled by Setup when the
    /// response contains a 王城 entry. Entries of any other type are ignored, and unknown position
    /// ids are logged and skipped.
    /// </summary>
    void On攻城战_王城信息(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);
        PositiveOfficialPositionList.Clear();
        NegativeOfficialPositionList.Clear();
        Debug.LogFormat("On攻城战_王城信息 : " + list.Count);
        foreach (Dictionary<byte, object> item in list)
        {
            var playerItem = new PlayerOfficialPositionItemEntity();
            NetworkDataContract<PlayerOfficialPositionItemEntity>.Deserialize(item, playerItem);
            var meta = MetaTable<OfficialPositionObject>.ItemList.FirstOrDefault(p => p.Id == playerItem.PositionId);
            if (meta == null)
            {
                Debug.LogErrorFormat("未找到职位信息 : " + playerItem.PositionId);
                continue;
            }

            if (meta.Type == OfficialPositionType.王城)
            {
                KingVm.Setup(playerItem, meta);
            }
            else if (meta.Type == OfficialPositionType.正向职位)
            {
                var vm = new OfficialPositionViewModel();
                vm.Setup(playerItem, meta);
                // Only positive and negative positions get an assign command; the king slot and
                // the past-kings list get none.
                vm.AssignCommand = new DelegateCommand(() => { OnClickAssign(vm); });
                PositiveOfficialPositionList.Add(vm);
            }
            else if (meta.Type == OfficialPositionType.逆向职位)
            {
                var vm = new OfficialPositionViewModel();
                vm.Setup(playerItem, meta);
                vm.AssignCommand = new DelegateCommand(() => { OnClickAssign(vm); });
                NegativeOfficialPositionList.Add(vm);
            }
        }
    }

    /// <summary>
    /// Rebuilds the past-kings list. Entries with unknown position ids are dropped without a log.
    /// </summary>
    void On攻城战_历届国王(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);
        KingList.Clear();
        foreach (Dictionary<byte, object> item in list)
        {
            var playerItem = new PlayerOfficialPositionItemEntity();
            NetworkDataContract<PlayerOfficialPositionItemEntity>.Deserialize(item, playerItem);
            var meta = MetaTable<OfficialPositionObject>.ItemList.FirstOrDefault(p => p.Id == playerItem.PositionId);
            if (meta != null)
            {
                var vm = new OfficialPositionViewModel();
                vm.Setup(playerItem, meta);
                KingList.Add(vm);
            }
        }
    }

    /// <summary>
    /// Only the current king can assign: KingVm's player must equal the hero id, or a bubble
    /// message is shown and nothing changes. The chosen slot is then copied into SelectedPosition,
    /// and the tab switches to the faction member list, which requests candidates with argument 0.
    /// </summary>
    void OnClickAssign(OfficialPositionViewModel vm)
    {
        if (KingVm.Entity.PlayerId != HeroManager.Id)
        {
            视图_冒泡消息.ShowMessage("只有国王才能分配官职");
            return;
        }

        SelectedPosition.Setup(vm.Entity, vm.Meta);
        ClickPageTab(CityPageTab.分配官职_帮派成员列表.ToString());
    }
}
