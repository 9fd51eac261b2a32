/*
 * Drives a shop view bound through Peppermint data binding. Showing the view asks the server for
 * the item list, and server events fill ItemList, update item prices and set the WishCrystal text.
 * Clicking an item marks it selected and copies its details into the detail fields. There the
 * quantity is kept as text, clamped between 1 and Amount, and TotalPrice is recomputed after each
 * change. The buy command sends the selected shop item id with that quantity, and listeners are
 * active only between OnEnable and OnDisable.
 */
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 视图_心愿商店 : BaseViewModel<视图_心愿商店>
{
    /// <summary>
    /// Gates the detail fields. SetTotalAmount returns early while this is false, so clearing it in
    /// OnShowStart blocks quantity changes until an item is clicked.
    /// </summary>
    private bool _showRightDetail;

    public bool ShowRightDetail
    {
        get { return _showRightDetail; }
        set { SetProperty(ref _showRightDetail, value); }
    }

    /// <summary>
    /// Listeners added here are removed in OnDisable with the same handlers, so server events reach
    /// this view only while its component is enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.心愿商店_获取列表, this.On心愿商店_获取列表);
        NetworkFactory.AddSubEventListener(SubEventCode.心愿商店_物品更新, this.On心愿商店_物品更新);
        NetworkFactory.AddSubEventListener(SubEventCode.货币_更新, this.货币_更新);
    }
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.心愿商店_获取列表, this.On心愿商店_获取列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.心愿商店_物品更新, this.On心愿商店_物品更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.货币_更新, this.货币_更新);
    }
    /// <summary>
    /// The currency event carries a whole CurrencyEntity. Only its WishCrystal value is used,
    /// formatted into display text by GameUtils.FormatMoney; the colour output is discarded.
    /// </summary>
    private void 货币_更新(EventData response)
    {
        var c = new CurrencyEntity();
        NetworkDataContract<CurrencyEntity>.Deserialize(response.Parameters, c);
        GameUtils.FormatMoney(c.WishCrystal, out var showText, out var color);
        this.WishCrystal = showText;
        Debug.LogFormat("WishCrystal is " + this.WishCrystal);
    }
    /// <summary>
    /// Key 1 holds the shop item id and key 2 its new price, and an id not in the list is ignored.
    /// SinglePrice is not refreshed here, so a selected item shows the new price in the detail
    /// fields only after it is clicked again.
    /// </summary>
    private void On心愿商店_物品更新(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out short shopItemId);
        GameUtils.TryReadDic(response.Parameters, 2, out int amount);
        var found = this.ViewModelList.FirstOrDefault(p => p.Id == shopItemId);
        if (found != null)
        {
            found.Price = amount;
            found.ShowBuyAmount = true;
        }
    }
    private string _wishCrystal;

    public string WishCrystal
    {
        get { return _wishCrystal; }
        set { SetProperty(ref _wishCrystal, value); }
    }

    /// <summary>
    /// Rebuilds the list from scratch. The foreach casts each element of the key 1 list to
    /// Dictionary&lt;byte, object&gt;, giving shop item id (key 1), price (key 2) and prop id (key
    /// 3).
    /// </summary>
    private void On心愿商店_获取列表(EventData response)
    {

        GameUtils.TryReadDic(response.Parameters, 1, out IList clist);
        this.ViewModelList.Clear();
        foreach (Dictionary<byte, object> listItem in clist)
        {
            GameUtils.TryReadDic(listItem, 1, out short shopItemId);
            GameUtils.TryReadDic(listItem, 2, out int amount);
            GameUtils.TryReadDic(listItem, 3, out short propId);
            // Name, description and icon come from the PropObject meta table. An entry whose prop
            // id has no row is logged and skipped, so the view can show fewer items than the
            // server sent.
            var propItem = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propId);
            if (propItem == null)
            {
                Debug.LogFormat("没有找到 " + propId);
                continue;
            }

            var found = new ItemViewModel(shopItemId, propItem, amount)
            {
                BuyAmount = 0,
            };
            found.ShowBuyAmount = true;
            found.GlobalMax = 0;
            found.PersonalMax = 0;
            found.FreeAmount = 0;
            found.Stock = 0;
            // GlobalMax was set to 0 just above, so this comparison yields true and ShowBuyAmount
            // stays true for every added item.
            found.ShowBuyAmount = found.GlobalMax < 999999999;
            this.AddOne(found);
        }
    }

    protected override void OnStart()
    {
        AddAmountCommand = new DelegateCommand(OnAddAmount);
        ReduceAmountCommand = new DelegateCommand(OnReduceAmount);
        BuyCommand = new DelegateCommand(OnClickBuy);
    }

    /// <summary>
    /// Each show clears the detail state and requests the list; the reply is handled by
    /// On心愿商店_获取列表.
    /// </summary>
    protected override void OnShowStart()
    {
        ShowRightDetail = false;
        NetworkFactory.SendOperationEvent(OperationEventCode.心愿商店_获取列表);
    }

    /// <summary>
    /// The lambda captures this vm, so each row's click passes its own item to OnClickItem.
    /// </summary>
    protected void AddOne(ItemViewModel vm)
    {
        vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));
        Debug.LogFormat("添加 " + vm.Name);
        this.ViewModelList.Add(vm);
    }

    /// <summary>
    /// Selection is exclusive: every row is cleared before the clicked one is marked.
    /// </summary>
    protected void OnClickItem(ItemViewModel vm)
    {
        foreach (var item in this.ViewModelList)
        {
            item.Selected = false;
        }

        vm.Selected = true;
        this.Id = vm.Id;
        this.PropName = vm.Name;
        this.Desc = vm.Desc;
        // SetTotalAmount clamps the quantity to this upper bound, so a chosen item allows 1 to
        // 99999.
        this.Amount = 99999;
        this.Sprite = vm.Sprite;
        // Must be set before SetTotalAmount, which does nothing while ShowRightDetail is false.
        this.ShowRightDetail = true;
        // Runs before SetSinglePrice, so its UpdateTotalPrice still uses the previous SinglePrice,
        // which is 0 while null. SetSinglePrice then recomputes the total, leaving TotalPrice at 1
        // times the new price.
        this.SetTotalAmount(1);
        SetSinglePrice(vm.Price);
    }

    public class ItemViewModel : BindableObject
    {
        private short _id;

        public short Id
        {
            get { return this._id; }
            set { this.SetProperty(ref this._id, value); }
        }

        private string _name;

        public string Name
        {
            get { return this._name; }
            set { this.SetProperty(ref this._name, value); }
        }

        private string _desc;

        public string Desc
        {
            get { return this._desc; }
            set { this.SetProperty(ref this._desc, value); }
        }

        private int _price;

        public int Price
        {
            get { return this._price; }
            set { this.SetProperty(ref this._price, value); }
        }

        private int _buyAmount;

        public int BuyAmount
        {
            get { return this._buyAmount; }
            set { this.SetProperty(ref this._buyAmount, value); }
        }

        private int _globalMax;

        public int GlobalMax
        {
            get { return this._globalMax; }
            set { this.SetProperty(ref this._globalMax, value); }
        }

        private int _personalMax;

        public int PersonalMax
        {
            get { return this._personalMax; }
            set { this.SetProperty(ref this._personalMax, value); }
        }

        private int _stock;

        public int Stock
        {
            get { return this._stock; }
            set { this.SetProperty(ref this._stock, value); }
        }

        private int _freeAmount;

        public int FreeAmount
        {
            get { return this._freeAmount; }
            set { this.SetProperty(ref this._freeAmount, value); }
        }

        private bool _showBuyAmount;

        public bool ShowBuyAmount
        {
            get { return this._showBuyAmount; }
            set { this.SetProperty(ref this._showBuyAmount, value); }
        }

        private bool _selected;

        public bool Selected
        {
            get { return this._selected; }
            set { this.SetProperty(ref this._selected, value); }
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get { return this._clickCommand; }
            set { this.SetProperty(ref this._clickCommand, value); }
        }

        private string _sprite;

        public string Sprite
        {
            get { return this._sprite; }
            set { this.SetProperty(ref this._sprite, value); }
        }

        private string _currencyName;

        public string CurrencyName
        {
            get { return this._currencyName; }
            set { this.SetProperty(ref this._currencyName, value); }
        }

        private bool _isUiReady;

        public bool IsUiReady
        {
            get { return this._isUiReady; }
            set { this.SetProperty(ref this._isUiReady, value); }
        }

        /// <summary>
        /// Display fields come from the PropObject meta row and the price from the server entry;
        /// CurrencyName is a fixed label.
        /// </summary>
        public ItemViewModel(short shopItemId, PropObject meta, int price)
        {
            this.Id = shopItemId;
            this.Name = meta.Name;
            this.Desc = meta.Desc;
            this.Price = price;
            this.CurrencyName = "心愿水晶";
            this.Sprite = meta.Icon;
        }
    }

    public ObservableList<ItemViewModel> ViewModelList { get; set; }
        = new ObservableList<ItemViewModel>();

    private short _id;

    public short Id
    {
        get { return _id; }
        set { SetProperty(ref _id, value); }
    }

    private string _propName;

    public string PropName
    {
        get { return _propName; }
        set { SetProperty(ref _propName, value); }
    }

    private string _desc;

    public string Desc
    {
        get { return _desc; }
        set { SetProperty(ref _desc, value); }
    }

    private string _sprite;

    public string Sprite
    {
        get { return _sprite; }
        set { SetProperty(ref _sprite, value); }
    }

    private ICommand _addAmountCommand;

    public ICommand AddAmountCommand
    {
        get { return _addAmountCommand; }
        set { SetProperty(ref _addAmountCommand, value); }
    }

    private ICommand _reduceAmountCommand;

    public ICommand ReduceAmountCommand
    {
        get { return _reduceAmountCommand; }
        set { SetProperty(ref _reduceAmountCommand, value); }
    }

    /// <summary>
    /// Quantity is stored as text and parsed with Convert.ToInt32 wherever it is read.
    /// </summary>
    private string _totalAmount;

    public string TotalAmount
    {
        get { return _totalAmount; }
        set { SetProperty(ref _totalAmount, value); }
    }

    private string _singlePrice;

    public string SinglePrice
    {
        get { return _singlePrice; }
        set { SetProperty(ref _singlePrice, value); }
    }

    private int _totalPrice;

    public int TotalPrice
    {
        get { return _totalPrice; }
        set { SetProperty(ref _totalPrice, value); }
    }

    /// <summary>
    /// Stays 0 until the first item click. This does no harm, because SetTotalAmount returns before
    /// any selection.
    /// </summary>
    private int _amount;

    public int Amount
    {
        get { return _amount; }
        set { SetProperty(ref _amount, value); }
    }

    private ICommand _buyCommand;

    public ICommand BuyCommand
    {
        get { return _buyCommand; }
        set { SetProperty(ref _buyCommand, value); }
    }

    /// <summary>
    /// Sends the selected shop item id and the quantity parsed from TotalAmount; TotalPrice is
    /// displayed but not sent.
    /// </summary>
    public virtual void OnClickBuy()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.心愿商店_购买, this.Id,
            Convert.ToInt32(this.TotalAmount));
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
    /// A price of 0 or less is shown as 1. For example, a server price of 0 gives SinglePrice "1",
    /// so TotalPrice equals the quantity.
    /// </summary>
    private void SetSinglePrice(int v)
    {
        if (v <= 0) v = 1;

        this.SinglePrice = v.ToString();
        UpdateTotalPrice();
    }

    /// <summary>
    /// Empty text counts as 1, so the first press on an empty field gives 2. "5" becomes 6, capped
    /// at Amount by SetTotalAmount.
    /// </summary>
    private void OnAddAmount()
    {
        if (string.IsNullOrEmpty(this.TotalAmount))
            this.TotalAmount = "1";
        var total = Convert.ToInt32(this.TotalAmount);
        total++;
        this.SetTotalAmount(total);
    }

    /// <summary>
    /// Empty text counts as 1. "1" drops to 0, which SetTotalAmount raises back to 1.
    /// </summary>
    private void OnReduceAmount()
    {
        if (string.IsNullOrEmpty(this.TotalAmount))
            this.TotalAmount = "1";
        var total = Convert.ToInt32(this.TotalAmount);
        total--;
        this.SetTotalAmount(total);
    }

    /// <summary>
    /// Clamps low first and then high: 0 or -3 become 1, and 100000 becomes 99999 when Amount is
    /// 99999. It then writes the text back and refreshes TotalPrice.
    /// </summary>
    private void SetTotalAmount(int v)
    {
        if (!this.ShowRightDetail) return;
        if (v <= 0) v = 1;
        if (v >= this.Amount) v = this.Amount;
        this.TotalAmount = v.ToString();
        Debug.LogFormat("this.TotalAmount is {0},{1},{2}", v, this.Amount, this.TotalAmount);
        UpdateTotalPrice();
    }

    /// <summary>
    /// Both values are parsed from the bound strings. For example, quantity "5" at price "20" gives
    /// TotalPrice 100. The product is capped at int.MaxValue.
    /// </summary>
    private void UpdateTotalPrice()
    {
        // Convert.ToInt32 turns a null string into 0, so a missing quantity or price makes
        // TotalPrice 0.
        var total = Convert.ToInt32(this.TotalAmount);
        var price = Convert.ToInt32(this.SinglePrice);
        Debug.LogFormat("amount={0},price={1}", total, price);
        this.TotalPrice = (int)Math.Min((long)total * price, int.MaxValue);
    }

    /// <summary>
    /// Empty text is read as 1. The number then goes through the same clamping as the buttons, so
    /// typing 0 shows 1.
    /// </summary>
    public void OnAmountValueChanged(string v)
    {
        Debug.LogFormat("value changed to " + v);
        if (string.IsNullOrEmpty(v))
            v = "1";
        var total = Convert.ToInt32(v);
        SetTotalAmount(total);
    }
}
