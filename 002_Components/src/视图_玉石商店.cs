/*
 * Runs the jade shop screen. Showing it asks the server for the shop list, and the list reply
 * rebuilds ViewModelList from wire dictionaries, matching each entry's prop id against the
 * PropObject meta table. Clicking an entry selects it alone and fills the right-hand detail pane.
 * That pane keeps its quantity and unit price as strings and multiplies them into TotalPrice. The
 * add, reduce and typed-value paths all go through SetTotalAmount, which clamps the quantity, and
 * the buy command sends the selected Id with that quantity. Separate server events update one
 * entry's price and the shown jade balance.
 */
using Doozy.Engine.UI;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TapTap.Common;
using TapTap.Moment;
using TapTap.Moment.Internal;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;


public class 视图_玉石商店 : BaseViewModel<视图_玉石商店>
{
    public bool ShowRightDetail
    {
        get => _showRightDetail;
        set => this.SetProperty(ref _showRightDetail, value);
    }

    /// <summary>
    /// Listeners are added here and removed in OnDisable with the same delegates, so a disabled
    /// shop gets no list, price or balance events. Keep the two sets in step, or a handler stays
    /// attached after the view is disabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.On玉石商店_获取列表, On玉石商店_获取列表);
        NetworkFactory.AddSubEventListener(SubEventCode.On玉石商店_物品更新, On玉石商店_物品更新);
        NetworkFactory.AddSubEventListener(SubEventCode.On仓库更新_玉石, 货币_更新);
    }
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.On玉石商店_获取列表, On玉石商店_获取列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.On玉石商店_物品更新, On玉石商店_物品更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.On仓库更新_玉石, 货币_更新);
    }

    /// <summary>
    /// Fills a fresh CurrencyEntity from the event parameters and shows only its Jade field as
    /// formatted by GameUtils.FormatMoney. The colour that FormatMoney returns is not used here.
    /// </summary>
    private void 货币_更新(EventData response)
    {
        var model = new Hope.Common.Model.CurrencyEntity();

        Hope.Common.Protocol.NetworkDataContract<Hope.Common.Model.CurrencyEntity>.Deserialize(response.Parameters, model);

        GameUtils.FormatMoney(model.Jade, out string content, out var color);

        Jade = content;
        Debug.LogFormat("Jade is " + Jade);
    }

    /// <summary>
    /// Key 1 is the shop item id and key 2 its new price. Only the matching list entry changes, and
    /// an id that is not in the list is ignored. The detail pane's SinglePrice keeps the value
    /// copied when the item was clicked, until the item is clicked again.
    /// </summary>
    private void On玉石商店_物品更新(EventData response)
    {
        var parameters = response.Parameters;
        GameUtils.TryReadDic(parameters, 1, out short shopItemId);
        GameUtils.TryReadDic(parameters, 2, out int price);

        var vm = ViewModelList.FirstOrDefault(p => p.Id == shopItemId);
        if (vm != null)
        {
            vm.Price = price;
            vm.ShowBuyAmount = true;
        }
    }

    public Peppermint.DataBinding.ObservableList<ItemViewModel> ViewModelList { get; set; }
        = new Peppermint.DataBinding.ObservableList<ItemViewModel>();

    public string Jade
    {
        get => _jade;
        set => this.SetProperty(ref _jade, value);
    }

    /// <summary>
    /// Key 1 holds a list of per-item dictionaries with keys 1 (shop item id), 2 (price) and 3
    /// (prop id). The list is cleared first, so each reply replaces the whole shop instead of
    /// appending to it.
    /// </summary>
    private void On玉石商店_获取列表(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out System.Collections.IList dicList);
        ViewModelList.Clear();
        Debug.LogFormat("dicList is " + dicList.Count);
        foreach (Dictionary<byte, object> dic in dicList)
        {
            GameUtils.TryReadDic(dic, 1, out short shopItemId);
            GameUtils.TryReadDic(dic, 2, out int price);
            GameUtils.TryReadDic(dic, 3, out short propId);

            // An entry whose prop id has no PropObject row is logged and skipped, so the list can
            // end up shorter than the reply.
            PropObject meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propId);
            if (meta == null)
            {
                Debug.LogFormat("没有找到 " + propId);
                continue;
            }
            var vm = new ItemViewModel(shopItemId, meta, price)
            {
                BuyAmount = 0,
            };
            vm.ShowBuyAmount = true;
            vm.GlobalMax = 0;
            vm.PersonalMax = 0;
            vm.FreeAmount = 0;
            vm.Stock = 0;

            // The limits were all set to zero just above, so this check reads 0 < 999999999 and
            // ShowBuyAmount stays true for every entry built by this loop.
            vm.ShowBuyAmount = vm.GlobalMax < 999999999;

            AddOne(vm);
        }
    }

    protected override void OnStart()
    {
        // The commands are created once at start. The bindings read them through the properties,
        // whose setters raise change notifications.
        AddAmountCommand = new DelegateCommand(OnAddAmount);
        ReduceAmountCommand = new DelegateCommand(OnReduceAmount);
        BuyCommand = new DelegateCommand(OnClickBuy);
    }

    protected override void OnShowStart()
    {
        // Each time the view opens, the detail pane is hidden and the list is requested again. The
        // reply arrives through On玉石商店_获取列表.
        ShowRightDetail = false;
        NetworkFactory.SendOperationEvent(OperationEventCode.On玉石商店);//获取玉石商店列表
    }

    protected void AddOne(ItemViewModel vm)
    {
        // Each entry gets its own click command that captures its view model, so OnClickItem knows
        // which entry was pressed.
        vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });
        Debug.LogFormat("添加 " + vm.Name);
        ViewModelList.Add(vm);
    }

    protected void OnClickItem(ItemViewModel vm)
    {
        // Clears Selected on every entry before setting it on vm, so only one entry is marked at a
        // time.
        foreach (var item in ViewModelList)
        {
            item.Selected = false;
        }

        vm.Selected = true;

        Id = vm.Id;
        PropName = vm.Name;
        Desc = vm.Desc;
        // Amount is the upper bound that SetTotalAmount clamps to. It is fixed at 99999 here and
        // is not taken from the entry's stock or limits.
        Amount = 99999;
        Sprite = vm.Sprite;

        // ShowRightDetail must be true before SetTotalAmount runs, because that method returns
        // early otherwise. SetTotalAmount recomputes TotalPrice with the previous SinglePrice, and
        // the SetSinglePrice call that follows recomputes it with this item's price.
        ShowRightDetail = true;
        SetTotalAmount(1);

        SetSinglePrice(vm.Price);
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

    public short Id
    {
        get => _id;
        set => this.SetProperty(ref _id, value);
    }

    public string PropName
    {
        get => _propName;
        set => this.SetProperty(ref _propName, value);
    }

    public string Desc
    {
        get => _desc;
        set => this.SetProperty(ref _desc, value);
    }

    public string Sprite
    {
        get => _sprite;
        set => this.SetProperty(ref _sprite, value);
    }

    public int Amount
    {
        get => _amount;
        set => this.SetProperty(ref _amount, value);
    }

    public int TotalPrice
    {
        get => _totalPrice;
        set => this.SetProperty(ref _totalPrice, value);
    }

    public string SinglePrice
    {
        get => _singlePrice;
        set => this.SetProperty(ref _singlePrice, value);
    }

    public string TotalAmount
    {
        get => _totalAmount;
        set
        {
            this.SetProperty(ref _totalAmount, value);
        }
    }

    public Peppermint.DataBinding.ICommand ReduceAmountCommand
    {
        get => _reduceAmountCommand;
        set => this.SetProperty(ref _reduceAmountCommand, value);
    }

    public Peppermint.DataBinding.ICommand AddAmountCommand
    {
        get => _addAmountCommand;
        set => this.SetProperty(ref _addAmountCommand, value);
    }

    /// <summary>
    /// A price of zero or below is shown as 1, so TotalPrice never uses a non-positive unit price.
    /// For example, a price of 0 gives SinglePrice "1".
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

    private void OnAddAmount()
    {
        // An empty quantity counts as 1 before the increment, so the first press yields 2.
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }
        var i = Convert.ToInt32(TotalAmount);
        i++;
        SetTotalAmount(i);
    }

    private void OnReduceAmount()
    {
        // Decrementing from 1 gives 0, which SetTotalAmount raises back to 1, so the quantity
        // never drops below one.
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }
        var i = Convert.ToInt32(TotalAmount);
        i--;
        SetTotalAmount(i);
    }

    /// <summary>
    /// Clamps v into 1..Amount and stores it as text, then refreshes TotalPrice. For example, 0
    /// becomes 1 and 150000 becomes 99999. It does nothing while no item is shown in the detail
    /// pane.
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
    /// Both operands are parsed from strings, so an empty SinglePrice (no item chosen yet) makes
    /// Convert.ToInt32 return 0. The product is capped at int.MaxValue, so 99999 × 30000 does not
    /// wrap.
    /// </summary>
    private void UpdateTotalPrice()
    {
        var amount = Convert.ToInt32(TotalAmount);
        var price = Convert.ToInt32(SinglePrice);
        Debug.LogFormat("amount={0},price={1}", amount, price);
        TotalPrice = (int)Math.Min((long)amount * price, int.MaxValue);

    }

    /// <summary>
    /// Handles typed quantity text. An empty box is read as 1, and the value then goes through the
    /// same clamping as the buttons.
    /// </summary>
    public void OnAmountValueChanged(string v)
    {
        Debug.LogFormat("value changed to " + v);
        if (string.IsNullOrEmpty(v))
        {
            v = "1";
        }
        var i = Convert.ToInt32(v);
        SetTotalAmount(i);
    }

    public Peppermint.DataBinding.ICommand BuyCommand
    {
        get => _buyCommand;
        set => this.SetProperty(ref _buyCommand, value);
    }

    /// <summary>
    /// Sends the selected shop item Id and the quantity text converted to an integer. The price is
    /// not part of the request.
    /// </summary>
    public virtual void OnClickBuy()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.On玉石商店_购买, Id, Convert.ToInt32(TotalAmount));
    }

    private bool _showRightDetail;
    private string _jade;
    private ICommand _addAmountCommand;
    private ICommand _reduceAmountCommand;
    private string _totalAmount;
    private string _singlePrice;
    private int _totalPrice;
    private int _amount;
    private short _id;
    private string _propName;
    private string _desc;
    private string _sprite;
    private ICommand _buyCommand;

    /// <summary>
    /// Row model for one shop entry. The constructor sets the id, name, description, icon and
    /// price, and the owning view changes the selection and buy-amount flags later.
    /// </summary>
    public class ItemViewModel : Peppermint.DataBinding.BindableObject
    {
        public Peppermint.DataBinding.ICommand ClickCommand
        {
            get => _clickCommand;
            set => this.SetProperty(ref _clickCommand, value);
        }

        public string Sprite { get=>_sprite;set => this.SetProperty(ref _sprite, value); }
        
        public string CurrencyName { get => _currencyName;set => this.SetProperty(ref _currencyName, value); }

        public bool IsUiReady { get => _isUiReady; set => this.SetProperty(ref _isUiReady, value); }

        public short Id
        {
            get => _id;
            set => this.SetProperty(ref _id, value, "Id", false);
        }

        public string Name
        {
            get => _name;
            set => this.SetProperty(ref _name, value, "Name", false);
        }

        public string Desc
        {
            get => _desc;
            set => this.SetProperty(ref _desc, value, "Desc", false);
        }

        public int Price
        {
            get => _price;
            set => this.SetProperty(ref _price, value, "Price", false);
        }

        public int BuyAmount
        {
            get => _buyAmount;
            set
            {
                this.SetProperty(ref _buyAmount, value, "BuyAmount", false);
            }
        }

        public int GlobalMax
        {
            get => _globalMax;
            set => this.SetProperty(ref _globalMax, value, "GlobalMax", false);
        }

        public int PersonalMax
        {
            get => _personalMax;
            set => this.SetProperty(ref _personalMax, value, "PersonalMax", false);
        }

        public int Stock
        {
            get => _stock;
            set => this.SetProperty(ref _stock, value, "Stock", false);
        }

        public int FreeAmount
        {
            get => _freeAmount;
            set => this.SetProperty(ref _freeAmount, value, "FreeAmount", false);
        }

        public bool Selected
        {
            get => _selected;
            set => this.SetProperty(ref _selected, value, "Selected", false);
        }

        public bool ShowBuyAmount
        {
            get => _showBuyAmount;
            set => this.SetProperty(ref _showBuyAmount, value, "ShowBuyAmount", false);
        }

        public ItemViewModel(short shopItemId, PropObject meta, int price)
        {
            Id = shopItemId;
            Name = meta.Name;
            Desc = meta.Desc;
            Price = price;
            CurrencyName = "玉石";
            this.Sprite = meta.Icon;
        }

        private short _id;
        private string _name;
        private string _desc;
        private int _price;
        private int _buyAmount;
        private int _globalMax;
        private int _personalMax;
        private int _stock;
        private int _freeAmount;
        private bool _showBuyAmount;
        private bool _selected;
        private Peppermint.DataBinding.ICommand _clickCommand;
        private string _sprite;
        private string _currencyName;
        private bool _isUiReady;
    }
}
