/*
 * Drives the shop screen's data binding. When shown, it asks the server for the item list,
 * rebuilds ViewModelList from the reply sorted by Order, and patches an entry's remaining amount
 * whenever an update event arrives. Clicking an entry makes it the only selected one, copies its
 * name, description, icon and price into the detail fields and opens that panel. The quantity
 * buttons, the typed value and the click all pass through SetTotalAmount, which clamps the
 * quantity and recomputes TotalPrice. The buy command sends the selected Id with that quantity,
 * and the network listeners live only while the component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class 视图_商城 : BaseViewModel<视图_商城>
{
    /// <summary>
    /// One bindable shop entry, filled from a server contract by Setup; each setter raises change
    /// notification through SetProperty under its own property name, so bound UI refreshes as
    /// values change.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        private short _id;

        private string _name;

        private string _desc;

        private int _price;

        /// <summary>
        /// Plain field with no change notification; it is read only when the list is sorted after a
        /// rebuild.
        /// </summary>
        public byte Order;

        /// <summary>
        /// Filled from the contract's RemainAmount in Setup and overwritten later by the
        /// item-update event.
        /// </summary>
        private int _buyAmount;

        private int _globalMax;

        private int _personalMax;

        private int _stock;

        private int _freeAmount;

        private bool _showBuyAmount;

        private bool _selected;

        /// <summary>
        /// Assigned by the owning view in AddOne; invoking it selects this entry.
        /// </summary>
        private ICommand _clickCommand;

        private string _sprite;

        private string _currencyName;

        private bool _isUiReady;

        private ShopQuotaType _quotaType;

        private int _quotaValue;

        public short Id
        {
            get
            {
                return _id;
            }
            set
            {
                SetProperty(ref _id, value, "Id");
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value, "Name");
            }
        }

        public string Desc
        {
            get
            {
                return _desc;
            }
            set
            {
                SetProperty(ref _desc, value, "Desc");
            }
        }

        public int Price
        {
            get
            {
                return _price;
            }
            set
            {
                SetProperty(ref _price, value, "Price");
            }
        }

        public int BuyAmount
        {
            get
            {
                return _buyAmount;
            }
            set
            {
                SetProperty(ref _buyAmount, value, "BuyAmount");
            }
        }

        public int GlobalMax
        {
            get
            {
                return _globalMax;
            }
            set
            {
                SetProperty(ref _globalMax, value, "GlobalMax");
            }
        }

        public int PersonalMax
        {
            get
            {
                return _personalMax;
            }
            set
            {
                SetProperty(ref _personalMax, value, "PersonalMax");
            }
        }

        public int Stock
        {
            get
            {
                return _stock;
            }
            set
            {
                SetProperty(ref _stock, value, "Stock");
            }
        }

        public int FreeAmount
        {
            get
            {
                return _freeAmount;
            }
            set
            {
                SetProperty(ref _freeAmount, value, "FreeAmount");
            }
        }

        public bool ShowBuyAmount
        {
            get
            {
                return _showBuyAmount;
            }
            set
            {
                SetProperty(ref _showBuyAmount, value, "ShowBuyAmount");
            }
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                SetProperty(ref _selected, value, "Selected");
            }
        }

        public ICommand ClickCommand
        {
            get
            {
                return _clickCommand;
            }
            set
            {
                SetProperty(ref _clickCommand, value, "ClickCommand");
            }
        }

        public string Sprite
        {
            get
            {
                return _sprite;
            }
            set
            {
                SetProperty(ref _sprite, value, "Sprite");
            }
        }

        public string CurrencyName
        {
            get
            {
                return _currencyName;
            }
            set
            {
                SetProperty(ref _currencyName, value, "CurrencyName");
            }
        }

        public bool IsUiReady
        {
            get
            {
                return _isUiReady;
            }
            set
            {
                SetProperty(ref _isUiReady, value, "IsUiReady");
            }
        }

        public ShopQuotaType QuotaType
        {
            get
            {
                return _quotaType;
            }
            set
            {
                SetProperty(ref _quotaType, value, "QuotaType");
            }
        }

        public int QuotaValue
        {
            get
            {
                return _quotaValue;
            }
            set
            {
                SetProperty(ref _quotaValue, value, "QuotaValue");
            }
        }

        /// <summary>
        /// Finds the prop definition by the contract's PropId with a linear scan of the item table.
        /// Id and Order are copied in every case, but the display fields, price, quota and
        /// remaining amount are copied only when the prop is found. Otherwise those keep their
        /// defaults, so such an entry still appears in the list with an empty name and a zero
        /// price.
        /// </summary>
        public void Setup(ShopItemContract c)
        {
            PropObject propObject = MetaTable<PropObject>.ItemList.FirstOrDefault((PropObject p) => p.Id == c.PropId);
            Id = c.ShopItemId;
            Order = c.Order;
            if (propObject != null)
            {
                Name = propObject.Name;
                Desc = propObject.Desc;
                Price = c.Price;
                // The currency is shown as the enum member's name.
                CurrencyName = c.CurrencyType.ToString();
                Sprite = propObject.Icon;
                QuotaType = c.ShopQuotaType;
                QuotaValue = c.QuotaValue;
                BuyAmount = c.RemainAmount;
            }
            Debug.LogFormat("prop id is " + c.PropId);
        }
    }

    /// <summary>
    /// Read through from GameManager on every get and never raises change notification, so bound UI
    /// sees only the value current when it reads.
    /// </summary>
    public bool CanPay
    {
        get
        {
            return GameManager.CanPay;
        }
    }

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    private bool _showRightDetail;

    private ICommand _addAmountCommand;

    private ICommand _reduceAmountCommand;

    private string _totalAmount;

    private string _singlePrice;

    private int _totalPrice;

    /// <summary>
    /// Upper cap for the chosen quantity; OnClickItem sets it to 99999 for every item.
    /// </summary>
    private int _amount;

    private short _id;

    private string _propName;

    private string _desc;

    private string _sprite;

    private ICommand _buyCommand;

    public ICommand AddAmountCommand
    {
        get
        {
            return _addAmountCommand;
        }
        set
        {
            SetProperty(ref _addAmountCommand, value, "AddAmountCommand");
        }
    }

    public ICommand ReduceAmountCommand
    {
        get
        {
            return _reduceAmountCommand;
        }
        set
        {
            SetProperty(ref _reduceAmountCommand, value, "ReduceAmountCommand");
        }
    }

    public string TotalAmount
    {
        get
        {
            return _totalAmount;
        }
        set
        {
            SetProperty(ref _totalAmount, value, "TotalAmount");
        }
    }

    public string SinglePrice
    {
        get
        {
            return _singlePrice;
        }
        set
        {
            SetProperty(ref _singlePrice, value, "SinglePrice");
        }
    }

    public int TotalPrice
    {
        get
        {
            return _totalPrice;
        }
        set
        {
            SetProperty(ref _totalPrice, value, "TotalPrice");
        }
    }

    public int Amount
    {
        get
        {
            return _amount;
        }
        set
        {
            SetProperty(ref _amount, value, "Amount");
        }
    }

    public short Id
    {
        get
        {
            return _id;
        }
        set
        {
            SetProperty(ref _id, value, "Id");
        }
    }

    public string PropName
    {
        get
        {
            return _propName;
        }
        set
        {
            SetProperty(ref _propName, value, "PropName");
        }
    }

    public string Desc
    {
        get
        {
            return _desc;
        }
        set
        {
            SetProperty(ref _desc, value, "Desc");
        }
    }

    public string Sprite
    {
        get
        {
            return _sprite;
        }
        set
        {
            SetProperty(ref _sprite, value, "Sprite");
        }
    }

    public bool ShowRightDetail
    {
        get
        {
            return _showRightDetail;
        }
        set
        {
            SetProperty(ref _showRightDetail, value, "ShowRightDetail");
        }
    }

    public ICommand BuyCommand
    {
        get
        {
            return _buyCommand;
        }
        set
        {
            SetProperty(ref _buyCommand, value, "BuyCommand");
        }
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.官方商城_获取列表V2, On官方商城_获取列表V2);
        NetworkFactory.RemoveSubEventListener(SubEventCode.官方商城_物品更新, On官方商城_物品更新);
    }

    /// <summary>
    /// Paired with OnDisable using the same handlers, so list and update events reach this view
    /// only while it is enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.官方商城_获取列表V2, On官方商城_获取列表V2);
        NetworkFactory.AddSubEventListener(SubEventCode.官方商城_物品更新, On官方商城_物品更新);
    }

    /// <summary>
    /// Key 1 carries the shop item id and key 2 its new remaining amount; the matching entry's
    /// BuyAmount is overwritten, and an id not in the current list is ignored. The detail panel
    /// fields are left as they are.
    /// </summary>
    private void On官方商城_物品更新(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out short shopId);
        GameUtils.TryReadDic(response.Parameters, 2, out int amount);
        var itemViewModel = ViewModelList.FirstOrDefault(p => p.Id == shopId);
        if (itemViewModel != null)
        {
            itemViewModel.BuyAmount = amount;
        }
    }

    /// <summary>
    /// Replaces the whole list: key 1 holds a list of dictionaries, each deserialized into a
    /// ShopItemContract and turned into an entry through Setup and AddOne. Because the list is
    /// cleared first, every Selected flag is lost on a refresh, while the detail panel keeps
    /// showing the last clicked item.
    /// </summary>
    private void On官方商城_获取列表V2(EventData response)
    {
        IList readDic;
        GameUtils.TryReadDic(response.Parameters, 1, out readDic);
        ViewModelList.Clear();
        foreach (Dictionary<byte, object> item in readDic)
        {
            ShopItemContract c = new ShopItemContract();
            ItemViewModel itemViewModel = new ItemViewModel();
            NetworkDataContract<ShopItemContract>.Deserialize(item, c);
            itemViewModel.Setup(c);
            AddOne(itemViewModel);
        }
        // Sorts once after all adds, by the byte Order ascending; for example orders 3, 1, 2 end
        // up as 1, 2, 3.
        ViewModelList.Sort((ItemViewModel x, ItemViewModel y) => x.Order.CompareTo(y.Order));
    }

    /// <summary>
    /// The three commands are created once here and reused for the life of the view.
    /// </summary>
    protected override void OnStart()
    {
        AddAmountCommand = new DelegateCommand(OnAddAmount);
        ReduceAmountCommand = new DelegateCommand(OnReduceAmount);
        BuyCommand = new DelegateCommand(OnClickBuy);
    }

    /// <summary>
    /// Hides the detail panel before requesting the list, so no stale detail shows while the reply
    /// is pending; the reply is handled by On官方商城_获取列表V2.
    /// </summary>
    protected override void OnShowStart()
    {
        Debug.LogFormat("--------- fuck 1");
        ShowRightDetail = false;
        NetworkFactory.SendOperationEvent(OperationEventCode.官方商城_获取列表V2);
    }

    /// <summary>
    /// The ClickCommand closure captures this call's own vm parameter, so each entry's click
    /// selects exactly that entry.
    /// </summary>
    protected void AddOne(ItemViewModel vm)
    {
        vm.ClickCommand = new DelegateCommand(delegate
        {
            OnClickItem(vm);
        });
        Debug.LogFormat("添加 " + vm.Name);
        ViewModelList.Add(vm);
    }

    /// <summary>
    /// Clears every Selected flag before setting the clicked one, which keeps at most one entry
    /// selected.
    /// </summary>
    protected void OnClickItem(ItemViewModel vm)
    {
        foreach (ItemViewModel viewModel in ViewModelList)
        {
            viewModel.Selected = false;
        }
        vm.Selected = true;
        Id = vm.Id;
        PropName = vm.Name;
        Desc = vm.Desc;
        Amount = 99999;
        Sprite = vm.Sprite;
        // ShowRightDetail must be true before SetTotalAmount runs, because that method returns
        // early while the panel is hidden; swapping these lines would leave the quantity unset.
        ShowRightDetail = true;
        // The quantity resets to 1 on every click. This recompute still uses the previous
        // SinglePrice, which is 0 on the very first click because Convert.ToInt32 turns a null
        // string into 0. SetSinglePrice on the next line then recomputes with the new price.
        SetTotalAmount(1);
        SetSinglePrice(vm.Price);
    }

    /// <summary>
    /// Sends the selected Id and the quantity parsed back from the TotalAmount string; TotalPrice
    /// is not part of the request.
    /// </summary>
    public virtual void OnClickBuy()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.官方商城_购买道具, Id, Convert.ToInt32(TotalAmount));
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
    /// Non-positive prices are shown and computed as 1; for example a price of 0 shows SinglePrice
    /// "1", and 5 units then total 5.
    /// </summary>
    private void SetSinglePrice(int v)
    {
        if (v <= 0)
        {
            v = 1;
        }
        SinglePrice = v.ToString();
        UpdateTotalPrice();
    }

    /// <summary>
    /// An empty TotalAmount counts as 1 before incrementing, so the first press yields 2. The
    /// result passes through SetTotalAmount, so a press at the cap of 99999 leaves the value
    /// unchanged.
    /// </summary>
    private void OnAddAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }
        int v = Convert.ToInt32(TotalAmount);
        v++;
        SetTotalAmount(v);
    }

    /// <summary>
    /// Mirrors OnAddAmount; decrementing from 1 gives 0, which SetTotalAmount raises back to 1.
    /// </summary>
    private void OnReduceAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }
        int v = Convert.ToInt32(TotalAmount);
        v--;
        SetTotalAmount(v);
    }

    /// <summary>
    /// Single path for changing the quantity. While the detail panel is hidden it does nothing;
    /// otherwise it clamps the value to the range 1 to Amount, stores it as a string and recomputes
    /// TotalPrice. For example, with Amount 99999 an input of 0 becomes 1 and 100000 becomes 99999.
    /// </summary>
    private void SetTotalAmount(int v)
    {
        if (!ShowRightDetail)
        {
            return;
        }
        if (v <= 0)
        {
            v = 1;
        }
        if (v >= Amount)
        {
            v = Amount;
        }
        TotalAmount = v.ToString();
        Debug.LogFormat("this.TotalAmount is {0},{1},{2}", v, Amount, TotalAmount);
        UpdateTotalPrice();
    }

    /// <summary>
    /// Both values are parsed from their strings; the product is computed as long and capped at
    /// int.MaxValue. Example: 5 × 30 = 150.
    /// </summary>
    private void UpdateTotalPrice()
    {
        int num = Convert.ToInt32(TotalAmount);
        int num2 = Convert.ToInt32(SinglePrice);
        TotalPrice = (int)Math.Min((long)num * num2, int.MaxValue);
    }

    /// <summary>
    /// Takes the typed quantity text, with empty text counting as 1. The text must be numeric,
    /// since Convert.ToInt32 throws on anything else; the parsed value is then clamped the same way
    /// as the button presses.
    /// </summary>
    public void OnAmountValueChanged(string v)
    {
        Debug.LogFormat("value changed to " + v);
        if (string.IsNullOrEmpty(v))
        {
            v = "1";
        }
        int v2 = Convert.ToInt32(v);
        SetTotalAmount(v2);
    }
}
