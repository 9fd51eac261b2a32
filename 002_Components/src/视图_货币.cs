/*
 * Shows the player's currency amounts and a list of currency entries. While the view is enabled,
 * the 货币_更新 sub event deserializes a CurrencyEntity from the event parameters and formats four
 * amounts into text and color properties through GameUtils.FormatMoney. It also passes the faction
 * battle score to the list entry kept in _factionBattleScoreVm. OnStart rebuilds ViewModelList
 * around that entry, wires its help and exchange commands, and sends a currency update request.
 * ShowOther switches the extra-currency section and is reset on every show.
 */
using System;
using ExitGames.Client.Photon;
using Peppermint.DataBinding;
using Hope.Common.Code;
using UnityEngine;

/// <summary>
/// 每个视图动态创建的视图模型必须标记为 public，否则 NotifyPropertyChange 的视图模型不会生成代码
/// </summary>

/// <summary>
/// 每个视图模型对应一个类，视图模型的类名必须和视图的名字以及挂载的脚本名字完全一致
/// </summary>
public class 视图_货币 : BaseViewModel<视图_货币>
{
    private string _factionScoreStr;

    public string FactionScoreStr
    {
        get { return _factionScoreStr; }
        set { SetProperty(ref _factionScoreStr, value); }
    }

    void OnEnable()
    {
        // Registered only while enabled; OnDisable removes the same method group, so updates stop
        // reaching a disabled view.
        NetworkFactory.AddSubEventListener(SubEventCode.货币_更新, 货币_更新);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.货币_更新, 货币_更新);
    }

    /// <summary>
    /// Reads four amounts of the currency entity: Silver, Crystal, BindCrystal and RealCrystal.
    /// </summary>
    private void 货币_更新(EventData response)
    {
        Debug.LogFormat("货币_更新 货币_更新 货币_更新");
        // The update carries a CurrencyEntity, keyed by PlayerCurrencySegment.
        var currency = new Hope.Common.Model.CurrencyEntity();
        // The entity is constructed first and then filled in place from response.Parameters.
        Hope.Common.Protocol.NetworkDataContract<Hope.Common.Model.CurrencyEntity>.Deserialize(response.Parameters, currency);
        long amount1 = currency.Silver;
        long amount2 = currency.Crystal;
        long amount3 = currency.BindCrystal;
        long amount4 = currency.RealCrystal;


        string s1;
        Color c1;
        // FormatMoney returns both the display text and the color for an amount.
        // CurrencyItemViewModel.SetAmount uses the same call, so the fixed fields and the list
        // entries format alike.
        GameUtils.FormatMoney(amount1, out s1, out c1);
        string s2;
        Color c2;
        GameUtils.FormatMoney(amount2, out s2, out c2);
        string s3;
        Color c3;
        GameUtils.FormatMoney(amount3, out s3, out c3);
        string s4;
        Color c4;
        GameUtils.FormatMoney(amount4, out s4, out c4);

        // Gold, Balance and Power are never set by this handler. Of the items in ViewModelList,
        // the 帮战积分 entry takes its amount here.
        Silver = s1;
        Crystal = s2;
        BindCrystal = s3;
        RealCrystal = s4;
        // _factionBattleScoreVm is null until OnStart has run; the ?. skips the list entry in that
        // case while the fixed fields are still updated.
        _factionBattleScoreVm?.SetAmount(currency.FactionBattleScore);

        // Colors are set for the same four currencies as the strings above; GoldColor,
        // BalanceColor and PowerColor are left untouched.
        SilverColor = c1;
        CrystalColor = c2;
        BindCrystalColor = c3;
        RealCrystalColor = c4;
    }

    void OnCurrencyUpdated(EventData eventData)
    {
    }

    /// <summary>
    /// 修改这里调整界面顺序
    /// </summary>
    protected override void OnStart()
    {
        // Clearing first means a repeated OnStart rebuilds the list instead of adding the entry
        // twice.
        ViewModelList.Clear();
        _factionBattleScoreVm = new CurrencyItemViewModel()
        {
            CurrencyType = CurrencyTypeCode.帮战积分,
            Sprite = "帮战积分",
            HasExchangeButton = true,
            ShopName = "帮战积分",
        };
        // The help command opens help center page 1. The exchange command opens the shop named
        // 帮战积分, which matches the entry's ShopName.
        _factionBattleScoreVm.ClickHelpCommand = new DelegateCommand(() => { 视图_帮助中心.Show(1); });
        _factionBattleScoreVm.ClickExchangeCommand = new DelegateCommand(() => { 视图_货币商店.Show("帮战积分"); });
        // _goldVm is not assigned in this class, so it is added only when it has been set.
        if (_goldVm != null)
            ViewModelList.Add(_goldVm);
        ViewModelList.Add(_factionBattleScoreVm);

        // 立即请求一次货币信息
        NetworkFactory.SendOperationEvent(OperationEventCode.货币_更新请求);
    }

    /// <summary>
    /// The name is passed straight to 视图_货币商店.Show, which logs an error and returns when no shop
    /// item carries that exact name.
    /// </summary>
    public void 积分商店(string shopName)
    {
        视图_货币商店.Show(shopName);
    }

    public void 点击元宝按钮()
    {
        // Both buttons only show a fixed bubble message; no request is sent.
        视图_冒泡消息.ShowMessage("官方福利群领取元宝:123456789");
    }

    public void 点击绑定元宝按钮()
    {
        视图_冒泡消息.ShowMessage("绑定元宝可以用于武将技能洗练");
    }

    private CurrencyItemViewModel _goldVm;
    /// <summary>
    /// Kept as a field so the update handler can set the amount on the same instance that sits in
    /// ViewModelList.
    /// </summary>
    private CurrencyItemViewModel _factionBattleScoreVm;

    protected override void OnShowStart()
    {
        // Reset on every show start, so the extra-currency section always opens collapsed.
        ShowOther = false;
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
    /// Although the property is settable, OnStart clears and refills the existing list in place.
    /// </summary>
    public ObservableList<CurrencyItemViewModel> ViewModelList { get; set; } = new ObservableList<CurrencyItemViewModel>();

    public void 查看其它货币()
    {
        ShowOther = true;
    }

    public void 隐藏其它货币()
    {
        ShowOther = false;
    }

    private bool _showOther;

    public bool ShowOther
    {
        get { return _showOther; }
        set { SetProperty(ref _showOther, value); }
    }

    #region 货币相关

    private string _crystal;


    public string Crystal
    {
        get { return _crystal; }
        set { SetProperty(ref _crystal, value); }
    }

    private string _balance;


    public string Balance
    {
        get { return _balance; }
        set { SetProperty(ref _balance, value); }
    }

    private string _bindCrystal;


    public string BindCrystal
    {
        get { return _bindCrystal; }
        set { SetProperty(ref _bindCrystal, value); }
    }

    private string _realCrystal;

    public string RealCrystal
    {
        get { return _realCrystal; }
        set { SetProperty(ref _realCrystal, value); }
    }


    private Color _crystalColor;

    public Color CrystalColor
    {
        get { return _crystalColor; }
        set { SetProperty(ref _crystalColor, value); }
    }

    private Color _bindCrystalColor;

    public Color BindCrystalColor
    {
        get { return _bindCrystalColor; }
        set { SetProperty(ref _bindCrystalColor, value); }
    }

    private Color _realCrystalColor;

    public Color RealCrystalColor
    {
        get { return _realCrystalColor; }
        set { SetProperty(ref _realCrystalColor, value); }
    }

    #endregion

    #region 货币相关2

    private string _gold;

    public string Gold
    {
        get { return _gold; }
        set { SetProperty(ref _gold, value); }
    }

    /// <summary>
    /// GoldColor, BalanceColor and PowerColor, like Gold, have no writer in this class.
    /// </summary>
    private Color _goldColor;

    public Color GoldColor
    {
        get { return _goldColor; }
        set { SetProperty(ref _goldColor, value); }
    }


    private string _silver;

    public string Silver
    {
        get { return _silver; }
        set { SetProperty(ref _silver, value); }
    }

    private Color _silverColor;

    public Color SilverColor
    {
        get { return _silverColor; }
        set { SetProperty(ref _silverColor, value); }
    }

    private Color _balanceColor;

    public Color BalanceColor
    {
        get { return _balanceColor; }
        set { SetProperty(ref _balanceColor, value); }
    }

    #endregion

    private string _power;

    public string Power
    {
        get { return _power; }
        set { SetProperty(ref _power, value); }
    }

    private Color _powerColor;

    public Color PowerColor
    {
        get { return _powerColor; }
        set { SetProperty(ref _powerColor, value); }
    }

    /// <summary>
    /// One row of ViewModelList. Amount is a plain field and is meant to change only through
    /// SetAmount, which also refreshes the bound text and color.
    /// </summary>
    public class CurrencyItemViewModel : BindableObject
    {
        public long Amount;

        private CurrencyTypeCode _currencyType;

        public CurrencyTypeCode CurrencyType
        {
            get { return _currencyType; }
            set { SetProperty(ref _currencyType, value); }
        }

        private Color _amountColor;

        public Color AmountColor
        {
            get { return _amountColor; }
            set { SetProperty(ref _amountColor, value); }
        }

        private string _amountString;

        public string AmountString
        {
            get { return _amountString; }
            set { SetProperty(ref _amountString, value); }
        }

        private ICommand _clickHelpCommand;

        public ICommand ClickHelpCommand
        {
            get { return _clickHelpCommand; }
            set { SetProperty(ref _clickHelpCommand, value); }
        }

        private ICommand _clickExchangeCommand;

        public ICommand ClickExchangeCommand
        {
            get { return _clickExchangeCommand; }
            set { SetProperty(ref _clickExchangeCommand, value); }
        }

        private string _sprite;

        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }

        private string _shopName;

        public string ShopName
        {
            get { return _shopName; }
            set { SetProperty(ref _shopName, value); }
        }

        private bool _hasExchangeButton;

        public bool HasExchangeButton
        {
            get { return _hasExchangeButton; }
            set { SetProperty(ref _hasExchangeButton, value); }
        }

        /// <summary>
        /// Stores the raw amount and then formats it. For the faction score, the update handler
        /// passes currency.FactionBattleScore, and the row shows the FormatMoney text and color for
        /// that value.
        /// </summary>
        public void SetAmount(long amount)
        {
            Amount = amount;
            String finalAmountStr;
            Color c;
            GameUtils.FormatMoney(Amount, out finalAmountStr, out c);
            AmountColor = c;
            AmountString = finalAmountStr;
        }
    }
}
