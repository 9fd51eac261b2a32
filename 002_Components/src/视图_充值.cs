/*
 * A Unity view model for the recharge screen. While enabled it listens for server events, fills
 * observable lists and bindable properties from their payloads, and sends operation requests when
 * the user switches tabs or presses buttons. OnEnable registers the handlers and OnDisable removes
 * the same set. Showing the view requests data and resets to the first tab, and ClickPageTab asks
 * for the chosen tab's data; each reply handler clears and rebuilds its list. An order starts in
 * 官方充值, and the server's 订单_商品下单 reply hands the prepay id to an Android Alipay activity.
 */
using Common;
using Components.IPL.Scripts;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Peppermint.DataBinding;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class 视图_充值 : BaseViewModel<视图_充值>
{
    /// <summary>
    /// Holds the Java bridge object created in On订单_商品下单; the using block there disposes it after
    /// each payment call.
    /// </summary>
    private static AndroidJavaObject jo;

    private int _playerId;

    /// <summary>
    /// Rows for the monthly card stages, rebuilt on each 福利_月卡状态 message.
    /// </summary>
    public ObservableList<MonthItemViewModel> MonthItemList { get; set; } = new ObservableList<MonthItemViewModel>();

    /// <summary>
    /// Prop rows for the popup opened by OnClickShopItemProp and hidden by 关闭道具列表 through
    /// ShowPropList.
    /// </summary>
    public ObservableList<PropItemViewModel> PropViewModelList { get; set; } = new ObservableList<PropItemViewModel>();

    public ObservableList<ShopItemViewModel> ShopItemList { get; set; } = new ObservableList<ShopItemViewModel>();

    /// <summary>
    /// Cumulative-recharge reward rows, rebuilt on each 充值_发送累充列表 message.
    /// </summary>
    public ObservableList<TotalPayItemViewModel> TotalPayItemList { get; set; } = new ObservableList<TotalPayItemViewModel>();

    /// <summary>
    /// Fund rows, rebuilt on each 福利_成长基金_全部信息 message.
    /// </summary>
    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();

    private bool _isActive;

    private bool _isReceived;

    private string _expireAt;

    private bool _showPanel;

    private byte _stage;

    private int _score;

    private ICommand _receiveCommand;

    private int _totalPay;

    private PayPageTab _pageTab;

    private int _rmb;

    /// <summary>
    /// The six ShowB flags are set only in On充值_基础数据, each true when its matching amount from that
    /// message is zero.
    /// </summary>
    private bool _showB1;

    private bool _showB2;

    private bool _showB3;

    private bool _showB4;

    private bool _showB5;

    private bool _showB6;

    private int _w1RemainAmount;

    /// <summary>
    /// PayC1Amount and PayC2Amount hold remaining counts derived in On充值_基础数据 by subtracting the
    /// server value from 1 and 3.
    /// </summary>
    private int _payC1Amount;

    private int _payC2Amount;

    /// <summary>
    /// The six step values are copied unchanged from the 充值_基础数据 payload.
    /// </summary>
    private byte _payStep1;

    private byte _payStep2;

    private byte _payStep3;

    private byte _payStep4;

    private byte _payStep5;

    private byte _payStep6;

    private bool _showW1;

    private bool _hasPendingItem;

    private bool _showFirstPay;

    private string _modelName;

    private int _crystal;

    private int _gold;

    private bool _showPropList;

    private string _title;

    private string _desc;

    /// <summary>
    /// Unity calls this when the component is enabled, so handlers fire only while the view is
    /// active; any listener added here must also be removed in OnDisable, or the handler stays
    /// attached to NetworkFactory after the view goes away.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddEventListener(EventCode.充值消息, OnCurrencyUpdated);
        NetworkFactory.AddSubEventListener(SubEventCode.订单_商品下单, On订单_商品下单);
        NetworkFactory.AddSubEventListener(SubEventCode.充值_基础数据, On充值_基础数据);
        NetworkFactory.AddSubEventListener(SubEventCode.充值_发送累充列表, On充值_发送累充列表);
        NetworkFactory.AddSubEventListener(SubEventCode.福利_月卡状态, On福利_月卡状态);
        NetworkFactory.AddSubEventListener(SubEventCode.打开充值, On打开充值);
        NetworkFactory.AddSubEventListener(SubEventCode.福利_成长基金_全部信息, On福利_成长基金_全部信息);
    }

    /// <summary>
    /// Removes exactly the seven handlers that OnEnable adds, using the same codes and method
    /// groups.
    /// </summary>
    private void OnDisable()
    {
        NetworkFactory.RemoveEventListener(EventCode.充值消息, OnCurrencyUpdated);
        NetworkFactory.RemoveSubEventListener(SubEventCode.订单_商品下单, On订单_商品下单);
        NetworkFactory.RemoveSubEventListener(SubEventCode.充值_基础数据, On充值_基础数据);
        NetworkFactory.RemoveSubEventListener(SubEventCode.充值_发送累充列表, On充值_发送累充列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_月卡状态, On福利_月卡状态);
        NetworkFactory.RemoveSubEventListener(SubEventCode.打开充值, On打开充值);
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_成长基金_全部信息, On福利_成长基金_全部信息);
    }

    /// <summary>
    /// Key 1 holds a list of dictionaries, each deserialized into a FundItemContract and wrapped in
    /// an ItemViewModel. The list is cleared first, so a repeat message replaces the rows instead
    /// of adding to them.
    /// </summary>
    private void On福利_成长基金_全部信息(EventData response)
    {
        response.Parameters.TryReadDic(1, out System.Collections.IList dataList);
        Debug.LogFormat("------------ On福利_成长基金_全部信息 {0}", dataList.Count);
        ItemList.Clear();
        foreach (Dictionary<byte, object> item in dataList)
        {
            FundItemContract c = new FundItemContract();
            NetworkDataContract<FundItemContract>.Deserialize(item, c);
            var vm = new ItemViewModel();
            // The lambda captures this row's vm, so each row's button sends its own Id; it is
            // assigned before Setup, which does not touch BuyCommand.
            vm.BuyCommand = new DelegateCommand(() => OnBuyCommand(vm));
            vm.Setup(c);
            ItemList.Add(vm);
        }
    }

    /// <summary>
    /// Sends only the fund Id; the row list is not changed here and is rebuilt only when a new
    /// 福利_成长基金_全部信息 message arrives.
    /// </summary>
    private void OnBuyCommand(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_成长基金_操作, vm.Id);
    }

    /// <summary>
    /// Sends the one-tap collect request with no payload.
    /// </summary>
    public void 一键领取收益()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_成长基金_一键领取收益);
    }

    /// <summary>
    /// Each property below writes its backing field through SetProperty, the base class setter that
    /// bound views observe, so assign the property rather than the field when the UI must update.
    /// </summary>
    public int PlayerId
    {
        get => _playerId;
        set => SetProperty(ref _playerId, value);
    }

    public bool IsActive
    {
        get => _isActive;
        set => SetProperty(ref _isActive, value);
    }

    public bool IsReceived
    {
        get => _isReceived;
        set => SetProperty(ref _isReceived, value);
    }

    public string ExpireAt
    {
        get => _expireAt;
        set => SetProperty(ref _expireAt, value);
    }

    public bool ShowPanel
    {
        get => _showPanel;
        set => SetProperty(ref _showPanel, value);
    }

    public byte Stage
    {
        get => _stage;
        set => SetProperty(ref _stage, value);
    }

    public int Score
    {
        get => _score;
        set => SetProperty(ref _score, value);
    }

    public ICommand ReceiveCommand
    {
        get => _receiveCommand;
        set => SetProperty(ref _receiveCommand, value);
    }

    public int TotalPay
    {
        get => _totalPay;
        set => SetProperty(ref _totalPay, value);
    }

    public PayPageTab PageTab
    {
        get => _pageTab;
        set => SetProperty(ref _pageTab, value);
    }

    public int Rmb
    {
        get => _rmb;
        set => SetProperty(ref _rmb, value);
    }

    public bool ShowB1
    {
        get => _showB1;
        set => SetProperty(ref _showB1, value);
    }

    public bool ShowB2
    {
        get => _showB2;
        set => SetProperty(ref _showB2, value);
    }

    public bool ShowB3
    {
        get => _showB3;
        set => SetProperty(ref _showB3, value);
    }

    public bool ShowB4
    {
        get => _showB4;
        set => SetProperty(ref _showB4, value);
    }

    public bool ShowB5
    {
        get => _showB5;
        set => SetProperty(ref _showB5, value);
    }

    public bool ShowB6
    {
        get => _showB6;
        set => SetProperty(ref _showB6, value);
    }

    public int W1RemainAmount
    {
        get => _w1RemainAmount;
        set => SetProperty(ref _w1RemainAmount, value);
    }

    public int PayC1Amount
    {
        get => _payC1Amount;
        set => SetProperty(ref _payC1Amount, value);
    }

    public int PayC2Amount
    {
        get => _payC2Amount;
        set => SetProperty(ref _payC2Amount, value);
    }

    public byte PayStep1
    {
        get => _payStep1;
        set => SetProperty(ref _payStep1, value);
    }

    public byte PayStep2
    {
        get => _payStep2;
        set => SetProperty(ref _payStep2, value);
    }

    public byte PayStep3
    {
        get => _payStep3;
        set => SetProperty(ref _payStep3, value);
    }

    public byte PayStep4
    {
        get => _payStep4;
        set => SetProperty(ref _payStep4, value);
    }

    public byte PayStep5
    {
        get => _payStep5;
        set => SetProperty(ref _payStep5, value);
    }

    public byte PayStep6
    {
        get => _payStep6;
        set => SetProperty(ref _payStep6, value);
    }

    public bool ShowW1
    {
        get => _showW1;
        set => SetProperty(ref _showW1, value);
    }

    public bool HasPendingItem
    {
        get => _hasPendingItem;
        set => SetProperty(ref _hasPendingItem, value);
    }

    public bool ShowFirstPay
    {
        get => _showFirstPay;
        set => SetProperty(ref _showFirstPay, value);
    }

    public string ModelName
    {
        get => _modelName;
        set => SetProperty(ref _modelName, value);
    }

    public int Crystal
    {
        get => _crystal;
        set => SetProperty(ref _crystal, value);
    }

    public int Gold
    {
        get => _gold;
        set => SetProperty(ref _gold, value);
    }

    public bool ShowPropList
    {
        get => _showPropList;
        set => SetProperty(ref _showPropList, value);
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public string Desc
    {
        get => _desc;
        set => SetProperty(ref _desc, value);
    }

    /// <summary>
    /// Reads the stage, score, expiry, flags and stage list from keys 1 to 6, then rebuilds
    /// MonthItemList.
    /// </summary>
    private void On福利_月卡状态(EventData response)
    {
        response.Parameters.TryReadDic(1, out byte activeStage);
        response.Parameters.TryReadDic(2, out int score);
        response.Parameters.TryReadDic(3, out DateTime expiredAt);
        response.Parameters.TryReadDic(4, out bool isActive);
        response.Parameters.TryReadDic(5, out bool isReceived);
        response.Parameters.TryReadDic(6, out System.Collections.IList list);
        Debug.LogFormat("On福利_月卡状态 {0},{1}", activeStage, list.Count);
        Stage = activeStage;
        Score = score;
        IsActive = isActive;
        IsReceived = isReceived;
        // Keeps only the date part in the format yyyy-MM-dd; the time of day is dropped.
        ExpireAt = expiredAt.ToString("yyyy-MM-dd");
        MonthItemList.Clear();
        foreach (Dictionary<byte, object> item in list)
        {
            var vm = new MonthItemViewModel();
            item.TryReadDic(1, out byte id);
            item.TryReadDic(2, out string name);
            item.TryReadDic(3, out string desc);
            item.TryReadDic(4, out int s);
            // Highlights the row whose id equals the active stage from key 1; for example, with
            // activeStage 2 the row with id 2 is green and all other rows are white.
            vm.Color = id == activeStage ? Color.green : Color.white;
            vm.Id = id;
            vm.Name = name;
            vm.Desc = desc;
            vm.Score = s;
            MonthItemList.Add(vm);
        }
    }

    /// <summary>
    /// Opens the node named "充值" in group "其他" through GraphNodeLoader when the server sends 打开充值.
    /// </summary>
    private void On打开充值(EventData response)
    {
        GraphNodeLoader.LoadNode("其他", "充值");
    }

    /// <summary>
    /// Key 1 holds the reward tiers and key 2 the paid total. Tier rows are rebuilt from scratch
    /// each time.
    /// </summary>
    private void On充值_发送累充列表(EventData response)
    {
        response.Parameters.TryReadDic(1, out System.Collections.IList list);
        response.Parameters.TryReadDic(2, out int payAmount);
        // Integer division by 100 drops the remainder; for example, a payAmount of 12345 becomes
        // 123.
        TotalPay = payAmount / 100;
        TotalPayItemList.Clear();
        foreach (Dictionary<byte, object> item in list)
        {
            item.TryReadDic(1, out byte awardId);
            item.TryReadDic(2, out string title);
            item.TryReadDic(3, out System.Collections.IList proplist);
            item.TryReadDic(4, out TotalPayItemStatus status);
            var vm = new TotalPayItemViewModel();
            vm.AwardId = awardId;
            vm.Status = status;
            vm.AwardName = title;
            // Each prop entry is an IntIntItem of prop Id and amount V. Entries whose Id has no
            // PropObject in the meta table are skipped, so a tier can end up with fewer icons than
            // the server sent.
            foreach (IntIntItem item1 in proplist)
            {
                var vm1 = new PropItemViewModel();
                // FirstOrDefault scans the whole meta table for each entry, and returns null when
                // no Id matches.
                var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == item1.Id);
                if (meta != null)
                {
                    vm1.Sprite = meta.Icon;
                    vm1.Amount = item1.V;
                    // meta is declared inside the loop, so each click shows the details of its own
                    // prop.
                    vm1.ClickCommand = new DelegateCommand(() => 视图_道具静态详情.Show(meta));
                    vm.PropList.Add(vm1);
                }
            }
            // Captures this tier's vm so the click sends its own AwardId through
            // OnClickReceiveCommand.
            vm.ClickCommand = new DelegateCommand(() => OnClickReceiveCommand(vm));
            TotalPayItemList.Add(vm);
        }
    }

    /// <summary>
    /// Reads seventeen keyed values: a pending flag, six amounts that drive the ShowB flags, two
    /// counts, six step bytes and the W1 state and remainder. Key 17 holds step 6, after the W1
    /// values at 15 and 16.
    /// </summary>
    private void On充值_基础数据(EventData response)
    {
        response.Parameters.TryReadDic(1, out bool hasPendingItem);
        response.Parameters.TryReadDic(2, out int amount0);
        response.Parameters.TryReadDic(3, out int amount1);
        response.Parameters.TryReadDic(4, out int amount2);
        response.Parameters.TryReadDic(5, out int amount3);
        response.Parameters.TryReadDic(6, out int amount4);
        response.Parameters.TryReadDic(7, out int amount5);
        response.Parameters.TryReadDic(8, out int _c1);
        response.Parameters.TryReadDic(9, out int _c2);
        response.Parameters.TryReadDic(10, out byte _s1);
        response.Parameters.TryReadDic(11, out byte _s2);
        response.Parameters.TryReadDic(12, out byte _s3);
        response.Parameters.TryReadDic(13, out byte _s4);
        response.Parameters.TryReadDic(14, out byte _s5);
        response.Parameters.TryReadDic(15, out bool isActiveW1);
        response.Parameters.TryReadDic(16, out int remainAmount);
        response.Parameters.TryReadDic(17, out byte _s6);
        // Setting false before the real value means a true that follows an earlier true still
        // passes through a change from false to true.
        HasPendingItem = false;
        HasPendingItem = hasPendingItem;
        // All six flags are cleared first, so after this handler each flag reflects only the
        // current message and never a stale true.
        ShowB1 = false;
        ShowB2 = false;
        ShowB3 = false;
        ShowB4 = false;
        ShowB5 = false;
        ShowB6 = false;
        Debug.LogFormat("_c2 is " + _c2);
        // For example, _c1 of 0 gives 1 and _c1 of 1 gives 0; _c2 of 1 gives PayC2Amount 2. Values
        // above the constants give negatives.
        PayC1Amount = 1 - _c1;
        PayC2Amount = 3 - _c2;
        PayStep1 = _s1;
        PayStep2 = _s2;
        PayStep3 = _s3;
        PayStep4 = _s4;
        PayStep5 = _s5;
        PayStep6 = _s6;
        ShowW1 = isActiveW1;
        W1RemainAmount = remainAmount;
        // A zero amount turns its flag on; any nonzero value, negative included, leaves it false
        // from the reset above.
        if (amount0 == 0)
        {
            ShowB1 = true;
        }

        if (amount1 == 0)
        {
            ShowB2 = true;
        }

        if (amount2 == 0)
        {
            ShowB3 = true;
        }

        if (amount3 == 0)
        {
            ShowB4 = true;
        }

        if (amount4 == 0)
        {
            ShowB5 = true;
        }

        if (amount5 == 0)
        {
            ShowB6 = true;
        }
    }

    /// <summary>
    /// Sends the tier's AwardId; the tier list changes only when the server sends a new 充值_发送累充列表
    /// message.
    /// </summary>
    private void OnClickReceiveCommand(TotalPayItemViewModel vm)
    {
        Debug.LogFormat("点击领取:" + vm.AwardName);
        NetworkFactory.SendOperationEvent(OperationEventCode.充值_累充领取, vm.AwardId);
    }

    /// <summary>
    /// The reply to the request sent by 官方充值. Of the five strings read, only prepayId is logged and
    /// passed on.
    /// </summary>
    private void On订单_商品下单(EventData response)
    {
        response.Parameters.TryReadDic(1, out string prepayId);
        response.Parameters.TryReadDic(2, out string partnerId);
        response.Parameters.TryReadDic(3, out string package);
        response.Parameters.TryReadDic(4, out string nonceStr);
        response.Parameters.TryReadDic(5, out string timestamp);
        Debug.LogFormat("AAA商品下单成功:prepay_id={0}", prepayId);
        // Goes through Unity's Java bridge, so this works only in an Android player; the using
        // block disposes the Java object once the call returns.
        using (jo = new AndroidJavaObject("com.dalravan.game.alipay.AlipayActivity"))
        {
            // The Java method returns false when payment cannot start, and then a top message is
            // shown; a true result shows nothing here.
            bool b = jo.Call<bool>("alipay", prepayId);
            if (!b)
            {
                TopMessageViewModel.Show("未安装支付宝");
            }
        }
    }

    /// <summary>
    /// Forwards the url unchanged to GameManager.Instance.打开淘宝.
    /// </summary>
    public void 充余额(string url)
    {
        GameManager.Instance.打开淘宝(url);
    }

    private void 里程碑_领取首冲奖励_完成(EventData response)
    {
        Debug.LogFormat("首充奖励成功领取");
    }

    private void 里程碑_首次充值_完成(EventData response)
    {
        Debug.LogFormat("首充已经完成");
    }

    /// <summary>
    /// Keys 1 and 2 of the 充值消息 event carry the crystal and gold amounts shown by the bound view.
    /// </summary>
    private void OnCurrencyUpdated(EventData eventData)
    {
        eventData.Parameters.TryReadDic(1, out int crystal);
        eventData.Parameters.TryReadDic(2, out int gold);
        Crystal = crystal;
        Gold = gold;
    }

    /// <summary>
    /// Sets the model name to a fixed value and builds the monthly card collect command once per
    /// instance.
    /// </summary>
    protected override void OnStart()
    {
        ModelName = "关羽";
        ReceiveCommand = new DelegateCommand(OnReceiveCommand);
    }

    /// <summary>
    /// Bound through ReceiveCommand; sends the collect request with no payload.
    /// </summary>
    private void OnReceiveCommand()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_超级月卡_领取本月奖励);
    }

    /// <summary>
    /// Sends only the purchase operation code, with no payload.
    /// </summary>
    public void 购买月卡(string sn)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_月卡_购买);
    }

    /// <summary>
    /// Runs each time the view starts to show: it requests shop data and the limited-pack list,
    /// then selects the first tab. ClickPageTab is not called, so no other tab data is requested
    /// here.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.充值_发送商品信息);
        NetworkFactory.SendOperationEvent(OperationEventCode.限时礼包_购买列表);
        PageTab = PayPageTab.超值礼包;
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
    /// Sends the product sn and the constant 1; the server's reply arrives in On订单_商品下单.
    /// </summary>
    public void 官方充值(string sn)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.订单_商品下单, sn, 1);
    }

    private void LoadShopItems()
    {
    }

    /// <summary>
    /// Logs the title and starts an order for the row's Sn through 官方充值.
    /// </summary>
    private void OnClickShopItem(ShopItemViewModel vm1)
    {
        Debug.LogFormat("点击了物品:" + vm1.Title);
        官方充值(vm1.Sn);
    }

    /// <summary>
    /// Fills the popup list from the row's PropList, skipping entries with no PropObject, copies
    /// the row's title and text into Title and Desc, then shows the popup.
    /// </summary>
    private void OnClickShopItemProp(ShopItemViewModel vm1)
    {
        Debug.LogFormat("点击了物品图标:" + vm1.PropList.Count);
        // Cleared first so props from a previously opened row do not remain.
        PropViewModelList.Clear();
        Title = vm1.Title;
        Desc = vm1.Content;
        foreach (IntIntItem item1 in vm1.PropList)
        {
            var vm = new PropItemViewModel();
            var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == item1.Id);
            if (meta != null)
            {
                vm.Sprite = meta.Icon;
                vm.Amount = item1.V;
                vm.ClickCommand = new DelegateCommand(() => 视图_道具静态详情.Show(meta));
                PropViewModelList.Add(vm);
            }
        }

        ShowPropList = true;
    }

    /// <summary>
    /// Hides the prop popup; PropViewModelList keeps its rows until the next open clears it.
    /// </summary>
    public void 关闭道具列表()
    {
        ShowPropList = false;
    }

    /// <summary>
    /// Enum.TryParse matches member names case-sensitively and also accepts numeric strings, so "2"
    /// selects 累积充值; text that fails to parse falls back to 超值礼包.
    /// </summary>
    public void ClickPageTab(string tabName)
    {
        if (Enum.TryParse(tabName, out PayPageTab tab))
        {
            PageTab = tab;
        }
        else {
            PageTab = PayPageTab.超值礼包;
        }

        // Each tab sends at most one request and returns. 超值礼包, and any numeric value outside the
        // enum, matches no branch and sends nothing.
        if (PageTab == PayPageTab.累积充值)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.充值_累积信息);
            return;
        }

        if (PageTab == PayPageTab.超级月卡)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.福利_月卡_状态);
            return;
        }

        if (PageTab == PayPageTab.成长基金)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.福利_成长基金_全部信息);
            return;
        }

        if (PageTab == PayPageTab.限时礼包)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.限时礼包_购买列表);
        }
    }

    /// <summary>
    /// Backed by byte; 超值礼包 is value 0 and is the fallback tab in ClickPageTab and OnShowStart.
    /// </summary>
    public enum PayPageTab : byte
    {
        超值礼包,
        限时礼包,
        累积充值,
        超级月卡,
        成长基金
    }

    /// <summary>
    /// One prop icon with its amount and a click command that opens the prop's static details.
    /// </summary>
    public class PropItemViewModel : BindableObject
    {
        private string _sprite;

        private int _amount;

        private ICommand _clickCommand;

        private bool _isReceived;

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }

        public int Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public bool IsReceived
        {
            get => _isReceived;
            set => SetProperty(ref _isReceived, value);
        }
    }

    /// <summary>
    /// One fund row. Id is a plain field with no change notification and is read by OnBuyCommand.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public byte Id;

        private string _fundName;

        private bool _active;

        private int _price;

        private int _monthRate;

        private int _dayReturn;

        private int _monthReturn;

        private int _remainAmount;

        private int _pendingAmount;

        private int _profit;

        private ICommand _buyCommand;

        /// <summary>
        /// Copies the contract into the bindable properties. MonthReturn holds the monthly return
        /// minus the price; for example, a return of 1200 and a price of 1000 give 200.
        /// </summary>
        public void Setup(FundItemContract c)
        {
            Id = c.Id;
            Price = c.Price;
            MonthRate = c.MonthRate;
            DayReturn = c.DayReturn;
            MonthReturn = c.MonthReturn-c.Price;
            RemainAmount = c.RemainAmount;
            PendingAmount = c.PendingAmount;
            Profit = c.Profit;
            FundName = c.Name;
            Active = c.Active;
        }

        public string FundName
        {
            get => _fundName;
            set => SetProperty(ref _fundName, value);
        }

        public bool Active
        {
            get => _active;
            set => SetProperty(ref _active, value);
        }

        public int Price
        {
            get => _price;
            set => SetProperty(ref _price, value);
        }

        public int MonthRate
        {
            get => _monthRate;
            set => SetProperty(ref _monthRate, value);
        }

        public int DayReturn
        {
            get => _dayReturn;
            set => SetProperty(ref _dayReturn, value);
        }

        public int MonthReturn
        {
            get => _monthReturn;
            set => SetProperty(ref _monthReturn, value);
        }

        public int RemainAmount
        {
            get => _remainAmount;
            set => SetProperty(ref _remainAmount, value);
        }

        public int PendingAmount
        {
            get => _pendingAmount;
            set => SetProperty(ref _pendingAmount, value);
        }

        public int Profit
        {
            get => _profit;
            set => SetProperty(ref _profit, value);
        }

        public ICommand BuyCommand
        {
            get => _buyCommand;
            set => SetProperty(ref _buyCommand, value);
        }
    }

    /// <summary>
    /// One shop product row. Sn is read by OnClickShopItem to place the order, and PropList is a
    /// plain list read by OnClickShopItemProp when building the popup.
    /// </summary>
    public class ShopItemViewModel : BindableObject
    {
        public string Sn;

        private string _title;

        private string _content;

        private string _sprite;

        private string _listPrice;

        private string _realPrice;

        private int _giftAmount;
        private ICommand _clickCommand;
        private ICommand _clickPropCommand;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }

        public string ListPrice
        {
            get => _listPrice;
            set => SetProperty(ref _listPrice, value);
        }

        public string RealPrice
        {
            get => _realPrice;
            set => SetProperty(ref _realPrice, value);
        }

        public int GiftAmount
        {
            get => _giftAmount;
            set => SetProperty(ref _giftAmount, value);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public List<IntIntItem> PropList = new List<IntIntItem>();

        public ICommand ClickPropCommand
        {
            get => _clickPropCommand;
            set => SetProperty(ref _clickPropCommand, value);
        }
    }

    /// <summary>
    /// One cumulative-recharge tier. AwardId is sent by OnClickReceiveCommand, and PropList is
    /// filled in On充值_发送累充列表.
    /// </summary>
    public class TotalPayItemViewModel : BindableObject
    {
        public byte AwardId;

        private string _awardName;

        private ICommand _clickCommand;

        private TotalPayItemStatus _status;

        public ObservableList<PropItemViewModel> PropList { get; set; } = new ObservableList<PropItemViewModel>();

        public string AwardName
        {
            get => _awardName;
            set => SetProperty(ref _awardName, value);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public TotalPayItemStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }
    }

    /// <summary>
    /// One monthly card stage row; Color is set to green for the active stage and white otherwise
    /// in On福利_月卡状态.
    /// </summary>
    public class MonthItemViewModel : BindableObject
    {
        public int Id;

        private string _name;

        private string _desc;

        private int _score;

        private Color _color;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Desc
        {
            get => _desc;
            set => SetProperty(ref _desc, value);
        }

        public int Score
        {
            get => _score;
            set => SetProperty(ref _score, value);
        }

        public Color Color
        {
            get => _color;
            set => SetProperty(ref _color, value);
        }
    }
}
