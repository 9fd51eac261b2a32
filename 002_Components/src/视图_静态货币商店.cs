/*
 * Drives a shop view that sells items for one currency type. Network sub-events, subscribed only
 * while the component is enabled, feed it. An open request sets the shop name and currency and
 * calls ShowShop, which asks for currency values and, when the view is visible, for the item list.
 * The list reply rebuilds ViewModelList in Order sequence, while currency and per-item updates
 * patch values in place. Clicking an item fills the right-hand detail panel and resets the
 * quantity to 1; the add, reduce and typed-quantity paths clamp it between 1 and Amount, and each
 * change recomputes TotalPrice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 视图_静态货币商店: BaseViewModel<视图_静态货币商店>
{
    private bool _showRightDetail;
    private bool _showOtherShopList;
    /// <summary>
    /// Prop id asked for by the 选中道具 event. It stays set so that the next list reply can select
    /// that item too; it starts at 0.
    /// </summary>
    private int _selectTargetPropId;

    public bool ShowRightDetail
    {
        get { return _showRightDetail; }
        set { SetProperty(ref _showRightDetail, value); }
    }

    public bool ShowOtherShopList
    {
        get { return _showOtherShopList; }
        set { SetProperty(ref _showOtherShopList, value); }
    }

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.打开货币商店, On打开货币商店);
        NetworkFactory.AddSubEventListener(SubEventCode.静态货币商店_获取列表V2, On静态货币商店_获取列表V2);
        NetworkFactory.AddSubEventListener(SubEventCode.货币_更新, 货币_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.静态货币商店_物品更新V2, On静态货币商店_物品更新V2);
        NetworkFactory.AddSubEventListener(SubEventCode.选中道具, On选中道具);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.打开货币商店, On打开货币商店);
        NetworkFactory.RemoveSubEventListener(SubEventCode.静态货币商店_获取列表V2, On静态货币商店_获取列表V2);
        NetworkFactory.RemoveSubEventListener(SubEventCode.货币_更新, 货币_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.静态货币商店_物品更新V2, On静态货币商店_物品更新V2);
        NetworkFactory.RemoveSubEventListener(SubEventCode.选中道具, On选中道具);
    }

    /// <summary>
    /// Reads the prop id from parameter key 1 and remembers it. If the current list already holds
    /// that prop, the item is selected at once; otherwise selection happens when the next list
    /// reply arrives.
    /// </summary>
    private void On选中道具(EventData response)
    {
        short propId;
        response.Parameters.TryReadDic(1, out propId);
        int show_time;
        response.Parameters.TryReadDic(2, out show_time);
        _selectTargetPropId = propId;
        var first = ViewModelList.FirstOrDefault(p => { return p.PropId == propId; });
        if (first != null) OnClickItem(first);
    }

    /// <summary>
    /// Parameter keys: 1 is the shop name, 2 the currency type, 3 whether to show the other-shop
    /// list. ShowShop then requests currency values and the item list for that shop.
    /// </summary>
    private void On打开货币商店(EventData response)
    {
        string name;
        response.Parameters.TryReadDic(1, out name);
        CurrencyTypeCode currencyTypeCode;
        response.Parameters.TryReadDic(2, out currencyTypeCode);
        bool toOtherList;
        response.Parameters.TryReadDic(3, out toOtherList);
        ShowOtherShopList = toOtherList;
        CurrencyType = currencyTypeCode;
        ShowShop(name, currencyTypeCode);
    }

    /// <summary>
    /// Matches on the shop item Id, not PropId, and only updates BuyAmount; an id not in the list
    /// is ignored. The row's setter passes notifyChanged: false, so the new value is stored without
    /// a notification.
    /// </summary>
    private void On静态货币商店_物品更新V2(EventData response)
    {
        int shopId;
        response.Parameters.TryReadDic(1,out shopId);
        int amount;
        response.Parameters.TryReadDic(2, out amount);
        var itemViewModel = ViewModelList.FirstOrDefault(p => { return p.Id == shopId; });
        if (itemViewModel != null)
        {
            itemViewModel.BuyAmount = amount;
        }
    }

    /// <summary>
    /// Reads the balances under keys 1, 3, 16, 17 and 18 and keeps only the one for the current
    /// CurrencyType. 战圣币 and 战勋 both read key 16, and any type not listed leaves CurrencyValue at
    /// 0. For example, with CurrencyType 红宝石 the value comes from key 17.
    /// </summary>
    private void 货币_更新(EventData response)
    {
        long bcoin;
        response.Parameters.TryReadDic(1, out bcoin);

        long cash;
        response.Parameters.TryReadDic(3, out cash);

        long ncoin;
        response.Parameters.TryReadDic(16, out ncoin);

        long ncoin2;
        response.Parameters.TryReadDic(17, out ncoin2);

        int prestige;
        response.Parameters.TryReadDic(18, out prestige);

        CurrencyValue = 0;
        switch (CurrencyType)
        {
            case CurrencyTypeCode.现金点券:
                CurrencyValue = cash;
                break;
            case CurrencyTypeCode.金币:
                CurrencyValue = bcoin;
                break;
            case CurrencyTypeCode.威望:
                CurrencyValue = prestige;
                break;
            case CurrencyTypeCode.战圣币:
            case CurrencyTypeCode.战勋:
                CurrencyValue = ncoin;
                break;
            case CurrencyTypeCode.红宝石:
                CurrencyValue = ncoin2;
                break;
        }
        Debug.LogFormat("CurrencyValue is "+this.CurrencyValue);
    }

    /// <summary>
    /// Node name that ShowShop loads from the 其他 group.
    /// </summary>
    public static string TargetNodeName = "静态货币商店";

    /// <summary>
    /// Static entry point that works on Instance, so an instance must already exist. If the view is
    /// already visible, OnShowStart is called directly so the list is requested again with the new
    /// ShopName.
    /// </summary>
    public static void ShowShop(string shopName, CurrencyTypeCode currencyTypeCode)
    {
        Instance.ShopName = shopName;
        Instance.CurrencyType = currencyTypeCode;
        NetworkFactory.SendOperationEvent(OperationEventCode.申请货币信息);
        GraphNodeLoader.LoadNode("其他", TargetNodeName);
        if (Instance.View.IsVisible)
        {
            Instance.OnShowStart();
        }
    }

    #region 属性 CurrencyType

    public CurrencyTypeCode CurrencyType
    {
        get { return _currencyType; }
        set { SetProperty(ref _currencyType, value); }
    }

    private CurrencyTypeCode _currencyType;

    #endregion

    #region 属性 CurrencyValue

    public long CurrencyValue
    {
        get { return _currencyValue; }
        set { SetProperty(ref _currencyValue, value); }
    }

    private long _currencyValue;

    #endregion

    #region 属性 ShopName

    public string ShopName
    {
        get { return _shopName; }
        set { SetProperty(ref _shopName, value); }
    }

    private string _shopName;

    #endregion

    /// <summary>
    /// Key 1 holds a list of dictionaries, and each one is deserialized into a ShopItemContract.
    /// The list is cleared first, so each reply replaces the previous items.
    /// </summary>
    private void On静态货币商店_获取列表V2(EventData response)
    {
        Debug.LogFormat("--------------On静态货币商店_获取列表");
        IList array;
        response.Parameters.TryReadDic(1, out array);
        ViewModelList.Clear();
        foreach (Dictionary<byte, object> map in array)
        {
            var contract = new ShopItemContract();
            var itemViewModel = new ItemViewModel();
            NetworkDataContract<ShopItemContract>.Deserialize(map, contract);
            itemViewModel.Setup(contract);
            AddOne(itemViewModel);
        }

        // Sorts in ascending Order; for example, items with Order 3, 1, 2 end up as 1, 2, 3.
        ViewModelList.Sort((x, y) => x.Order.CompareTo(y.Order));

        // Applies a selection that 选中道具 requested before the list arrived. With no match, the
        // detail panel stays hidden as OnShowStart left it.
        var target = ViewModelList.FirstOrDefault(p => { return p.PropId == _selectTargetPropId; });
        if (target != null) OnClickItem(target);
    }

    protected override void OnStart()
    {
        AddAmountCommand = new DelegateCommand(OnAddAmount);
        ReduceAmountCommand = new DelegateCommand(OnReduceAmount);
        BuyCommand = new DelegateCommand(OnClickBuy);
    }

    /// <summary>
    /// Hiding the detail panel also makes SetTotalAmount ignore quantity input until an item is
    /// clicked.
    /// </summary>
    protected override void OnShowStart()
    {
        ShowRightDetail = false;
        NetworkFactory.SendOperationEvent(OperationEventCode.静态货币商店_获取列表V2, ShopName);
    }

    #region 属性 AddAmountCommand

    public ICommand AddAmountCommand
    {
        get { return _addAmountCommand; }
        set { SetProperty(ref _addAmountCommand, value); }
    }

    private ICommand _addAmountCommand;

    #endregion

    #region 属性 ReduceAmountCommand

    public ICommand ReduceAmountCommand
    {
        get { return _reduceAmountCommand; }
        set { SetProperty(ref _reduceAmountCommand, value); }
    }

    private ICommand _reduceAmountCommand;

    #endregion

    #region 属性 TotalAmount

    public string TotalAmount
    {
        get { return _totalAmount; }
        set { SetProperty(ref _totalAmount, value); }
    }

    private string _totalAmount;

    #endregion

    #region 属性 SinglePrice

    public string SinglePrice
    {
        get { return _singlePrice; }
        set { SetProperty(ref _singlePrice, value); }
    }

    private string _singlePrice;

    #endregion

    #region 属性 TotalPrice

    /// <summary>
    /// Product of quantity and unit price; for example 5 × 120 = 600. It is capped at
    /// int.MaxValue, because the upper bound of quantity is 99999.
    /// </summary>
    public int TotalPrice
    {
        get { return _totalPrice; }
        set { SetProperty(ref _totalPrice, value); }
    }

    private int _totalPrice;

    #endregion

    #region 属性 Amount

    public int Amount
    {
        get { return _amount; }
        set { SetProperty(ref _amount, value); }
    }

    private int _amount;

    #endregion

    #region 属性 Id

    public short Id
    {
        get { return _id; }
        set { SetProperty(ref _id, value); }
    }

    private short _id;

    #endregion

    #region 属性 PropName

    public string PropName
    {
        get { return _propName; }
        set { SetProperty(ref _propName, value); }
    }

    private string _propName;

    #endregion

    #region 属性 Desc

    public string Desc
    {
        get { return _desc; }
        set { SetProperty(ref _desc, value); }
    }

    private string _desc;

    #endregion

    #region 属性 Sprite

    public string Sprite
    {
        get { return _sprite; }
        set { SetProperty(ref _sprite, value); }
    }

    private string _sprite;

    #endregion

    #region 属性 BuyCommand

    /// <summary>
    /// 购买按钮命令
    /// </summary>
    public ICommand BuyCommand
    {
        get { return _buyCommand; }
        set { SetProperty(ref _buyCommand, value); }
    }

    private ICommand _buyCommand;

    #endregion

    #region 类 ItemViewModel

    /// <summary>
    /// One row of the shop list. Its setters pass notifyChanged: false, so values are stored
    /// without raising notifications.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public byte Order;
        public int PropId;
        private bool _isUiReady = false;
        
        #region 属性 Id

        public short Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, notifyChanged: false); }
        }

        private short _id;

        #endregion

        #region 属性 Name

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, notifyChanged: false); }
        }

        private string _name;

        #endregion

        #region 属性 Desc

        public string Desc
        {
            get { return _desc; }
            set { SetProperty(ref _desc, value, notifyChanged: false); }
        }

        private string _desc;

        #endregion

        #region 属性 Price

        public int Price
        {
            get { return _price; }
            set { SetProperty(ref _price, value, notifyChanged: false); }
        }

        private int _price;

        #endregion

        #region 属性 BuyAmount

        public int BuyAmount
        {
            get { return _buyAmount; }
            set { SetProperty(ref _buyAmount, value, notifyChanged: false); }
        }

        private int _buyAmount;

        #endregion

        #region 属性 GlobalMax

        public int GlobalMax
        {
            get { return _globalMax; }
            set { SetProperty(ref _globalMax, value, notifyChanged: false); }
        }

        private int _globalMax;

        #endregion

        #region 属性 PersonalMax

        public int PersonalMax
        {
            get { return _personalMax; }
            set { SetProperty(ref _personalMax, value, notifyChanged: false); }
        }

        private int _personalMax;

        #endregion

        #region 属性 Stock

        public int Stock
        {
            get { return _stock; }
            set { SetProperty(ref _stock, value, notifyChanged: false); }
        }

        private int _stock;

        #endregion

        #region 属性 FreeAmount

        public int FreeAmount
        {
            get { return _freeAmount; }
            set { SetProperty(ref _freeAmount, value, notifyChanged: false); }
        }

        private int _freeAmount;

        #endregion

        #region 属性 ShowBuyAmount

        public bool ShowBuyAmount
        {
            get { return _showBuyAmount; }
            set { SetProperty(ref _showBuyAmount, value, notifyChanged: false); }
        }

        private bool _showBuyAmount;

        #endregion

        #region 属性 Selected

        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value, notifyChanged: false); }
        }

        private bool _selected;
        private ICommand _clickCommand;
        private string _sprite;
        private string _currencyName;
        private ShopQuotaType _quotaType;
        private int _quotaValue;
        private bool _showQuota;

        #endregion

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value, notifyChanged: false); }
        }

        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value, notifyChanged: false); }
        }

        public string CurrencyName
        {
            get { return _currencyName; }
            set { SetProperty(ref _currencyName, value, notifyChanged: false); }
        }

        public bool IsUiReady
        {
            get { return _isUiReady; }
            set { SetProperty(ref _isUiReady, value, notifyChanged: false); }
        }

        public ShopQuotaType QuotaType
        {
            get { return _quotaType; }
            set { SetProperty(ref _quotaType, value, notifyChanged: false); }
        }

        public int QuotaValue
        {
            get { return _quotaValue; }
            set { SetProperty(ref _quotaValue, value, notifyChanged: false); }
        }

        public bool ShowQuota
        {
            get { return _showQuota; }
            set { SetProperty(ref _showQuota, value, notifyChanged: false); }
        }

        /// <summary>
        /// Copies the ids and Order from the contract, then looks up the prop in
        /// MetaTable&lt;PropObject&gt; by PropId. When no prop matches, name, description, price,
        /// icon, quota and BuyAmount keep their defaults, so the row has price 0. ShowQuota is true
        /// for every quota type except 无限制.
        /// </summary>
        public void Setup(ShopItemContract contract)
        {
            var propObject = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == contract.PropId);

            PropId = contract.PropId;
            Id = contract.ShopItemId;
            Order = contract.Order;
            if (propObject != null)
            {
                Name = propObject.DisplayName;
                Desc = propObject.Desc;
                Price = contract.Price;
                CurrencyName = contract.CurrencyType.ToString();
                Sprite = propObject.Icon;
                QuotaType = contract.ShopQuotaType;
                QuotaValue = contract.QuotaValue;
                this.BuyAmount = contract.RemainAmount;
            }

            if (contract.ShopQuotaType != ShopQuotaType.无限制)
            {
                ShowQuota = true;
            }
            else
            {
                ShowQuota = false;
            }
        }
    }

    #endregion

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    protected void AddOne(ItemViewModel vm)
    {
        // The lambda captures vm, so each row's ClickCommand selects that row.
        vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });
        Debug.LogFormat("添加 "+vm.Name);
        ViewModelList.Add(vm);
    }

    /// <summary>
    /// Clears Selected on every row before marking vm, so only one row is selected. ShowRightDetail
    /// must be set before SetTotalAmount(1), because SetTotalAmount returns early while the panel
    /// is hidden. Amount 99999 is the quantity ceiling used by the clamp.
    /// </summary>
    protected void OnClickItem(ItemViewModel vm)
    {
        foreach (var mItemViewModel in ViewModelList)
        {
            mItemViewModel.Selected = false;
        }

        vm.Selected = true;
        Id = vm.Id;
        PropName = vm.Name;
        Desc = vm.Desc;
        Amount = 99999;
        Sprite = vm.Sprite;
        ShowRightDetail = true;

        // SetTotalAmount runs UpdateTotalPrice with the previous SinglePrice, and SetSinglePrice
        // then recomputes with this item's price. For example, quantity 1 at 120 gives TotalPrice
        // 120.
        SetTotalAmount(1);
        SetSinglePrice(vm.Price);
    }

    /// <summary>
    /// 点击购买按钮
    /// </summary>
    public virtual void OnClickBuy()
    {
        // Sends the selected shop item Id, not the prop id, together with the quantity parsed from
        // TotalAmount.
        NetworkFactory.SendOperationEvent(OperationEventCode.购买物品, Id, Convert.ToInt32(TotalAmount));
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

    private void SetSinglePrice(int v)
    {
        // A price of 0 or below is shown and computed as 1, as for a row whose prop was not found
        // in the meta table.
        if (v <= 0) v = 1;
        SinglePrice = v.ToString();
        UpdateTotalPrice();
    }

    /// <summary>
    /// Empty text counts as 1 before the increment, and SetTotalAmount then clamps. For example,
    /// 99999 + 1 = 100000 stays at 99999.
    /// </summary>
    private void OnAddAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }

        int i = Convert.ToInt32(TotalAmount);
        i++;
        SetTotalAmount(i);
    }

    /// <summary>
    /// Same as OnAddAmount but decrements; from 1, the result 0 is clamped back to 1.
    /// </summary>
    private void OnReduceAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }

        int i = Convert.ToInt32(TotalAmount);
        i--;
        SetTotalAmount(i);
    }

    /// <summary>
    /// Does nothing while no item is selected. Clamps to the range 1..Amount: 0 or less becomes 1,
    /// and anything at or above Amount becomes Amount.
    /// </summary>
    private void SetTotalAmount(int v)
    {
        if (!ShowRightDetail) return;
        if (v <= 0) v = 1;
        if (v >= Amount) v = Amount;
        TotalAmount = v.ToString();
        Debug.LogFormat("this.TotalAmount is {0},{1},{2}", v, Amount, TotalAmount);
        UpdateTotalPrice();
    }

    /// <summary>
    /// Multiplies in long so the product cannot overflow before the cap. For example, 99999 × 30000
    /// = 2,999,970,000 exceeds int.MaxValue and is stored as 2,147,483,647. Convert.ToInt32 turns a
    /// null string into 0.
    /// </summary>
    private void UpdateTotalPrice()
    {
        int amount = Convert.ToInt32(TotalAmount);
        int price = Convert.ToInt32(SinglePrice);
        Debug.LogFormat("amount={0},price={1}", amount, price);
        TotalPrice = (int)Math.Min((long)amount * price, int.MaxValue);
    }

    /// <summary>
    /// Handles typed quantity text: empty text becomes 1, then the same clamp applies, so "250000"
    /// becomes 99999. Text that is not an integer makes Convert.ToInt32 throw FormatException.
    /// </summary>
    public void OnAmountValueChanged(string v)
    {
        Debug.LogFormat("value changed to " + v);
        if (string.IsNullOrEmpty(v))
        {
            v = "1";
        }

        int i = Convert.ToInt32(v);
        SetTotalAmount(i);
    }
}
