/*
 * Shop view for one seller, chosen by SellerName. OnStart builds a row view model for each
 * ShopItemObject whose SellerName matches, gives each row a click command and looks up the seller
 * NPC by name. Clicking a row selects it alone and fills the detail panel, with the quantity reset
 * to 1 and the unit price set. Every quantity change, whether from the add or reduce command or
 * typed text, goes through SetTotalAmount, which clamps it and recomputes TotalPrice. OnClickBuy
 * sends the purchase operation with the selected shop item Id and the quantity. While the
 * component is enabled, a map change or moving away from the seller loads a fixed graph node while
 * the view is visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Hope.Common.Model;
using UnityEngine.EventSystems;
using Peppermint.DataBinding;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Code;
using ExitGames.Client.Photon;
using System.Linq;

public class 视图_杂货店 : BaseViewModel<视图_杂货店>
{
    public string SellerName;

    /// <summary>
    /// One shop row. Id is the shop entry, PropId is the prop it sells and Selected drives the row
    /// highlight.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        private int _id;
        private string _name;
        private string _desc;
        private int _price;
        public short PropId;
        private bool _selected;
        private ICommand _clickCommand;
        private string _sprite;
        private string _currencyName;
        private bool _isUiReady;

        public ItemViewModel(ShopItemObject meta)
        {
            Id = meta.Id;
            Name = meta.PropMeta.Name;
            Desc = meta.PropMeta.Desc;
            // PropId matches incoming selection events, while Id is what the purchase sends.
            PropId = meta.PropMeta.Id;
            Price = meta.Price;
            CurrencyName = meta.CurrencyType.ToString();
            Sprite = meta.PropMeta.Icon;
        }

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, nameof(Id), updateNotify: false); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, nameof(Name), updateNotify: false); }
        }

        public string Desc
        {
            get => _desc;
            set { SetProperty(ref _desc, value, nameof(Desc), updateNotify: false); }
        }

        public int Price
        {
            get { return _price; }
            set { SetProperty(ref _price, value, nameof(Price), updateNotify: false); }
        }

        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value, nameof(Selected), updateNotify: false); }
        }

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value, nameof(ClickCommand), updateNotify: false); }
        }

        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value, nameof(Sprite), updateNotify: false); }
        }

        public string CurrencyName
        {
            get => _currencyName;
            set { SetProperty(ref _currencyName, value, nameof(CurrencyName), updateNotify: false); }
        }

        public bool IsUiReady
        {
            get { return _isUiReady; }
            set { SetProperty(ref _isUiReady, value, nameof(IsUiReady), updateNotify: false); }
        }
    }

    /// <summary>
    /// Subscriptions are paired with OnDisable, so re-enabling the component never leaves duplicate
    /// listeners.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.SubEvent_进入地图, On加载地图);
        HeroManager.OnHeroPositionChanged += OnHeroPositionChanged;
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.SubEvent_进入地图, On加载地图);
        HeroManager.OnHeroPositionChanged -= OnHeroPositionChanged;
    }

    void OnHeroPositionChanged(Vector p)
    {
        // Either axis alone can trigger it. With the seller at (6,3), a hero at (10,3) differs by
        // 4 and stays, while (11,3) differs by 5 and leaves.
        if ((Mathf.Abs(p.X - seller.Position.X) >= 5 || Mathf.Abs(p.Y - seller.Position.Y) >= 5))
        {
            //超出视野
            if (View.IsVisible)
            {
                GraphNodeLoader.LoadNode("其他", "default");
            }
        }
    }

    void On加载地图(EventData response)
    {
        GameUtils.TryReadDic<byte>(response.Parameters, (int)ParameterKey.地图编号, out var mapCode);
        // Reacts only while visible, when the entered map differs from the seller's map.
        if (mapCode != seller.Map.Id && View.IsVisible)
        {
            GraphNodeLoader.LoadNode("其他", "default");
        }
    }

    /// <summary>
    /// Selects the first row whose PropId matches the event's ID, exactly as a click would. With no
    /// match, the selection is unchanged.
    /// </summary>
    void On选中道具_杂货(EventData response)
    {
        GameUtils.TryReadDic<short>(response.Parameters, (int)ParameterKey.ID, out var propId);
        GameUtils.TryReadDic<int>(response.Parameters, (int)ParameterKey.数量, out var amount);
        Debug.LogFormat("--- 选中道具 " + propId);
        var item = ViewModelList.FirstOrDefault(p => p.PropId == propId);
        if (item != null)
        {
            OnClickItem(item);
        }
    }

    private Boolean _showRightDetail;

    public Boolean ShowRightDetail
    {
        get { return _showRightDetail; }
        set { SetProperty(ref _showRightDetail, value); }
    }

    protected void AddOne(视图_杂货店.ItemViewModel vm)
    {
        // The lambda captures this vm, so each row's command selects its own row.
        vm.ClickCommand = new DelegateCommand(() => { this.OnClickItem(vm); });
        ViewModelList.Add(vm);
    }

    protected void OnClickItem(视图_杂货店.ItemViewModel vm)
    {
        // Clearing every row first keeps the selection to a single row.
        foreach (var p in ViewModelList)
        {
            p.Selected = false;
        }

        vm.Selected = true;
        Id = vm.Id;
        PropName = vm.Name;
        Desc = vm.Desc;
        // Upper bound used when SetTotalAmount clamps the quantity.
        Amount = 99999;
        Sprite = vm.Sprite;
        // Must be set before SetTotalAmount, which returns early while no detail is shown.
        ShowRightDetail = true;
        SetTotalAmount(1);
        // SetTotalAmount computes TotalPrice with the previous SinglePrice; this call corrects it.
        // On the first click SinglePrice is null, Convert.ToInt32(null) gives 0, TotalPrice is
        // briefly 0, and then this call sets the real value.
        SetSinglePrice(vm.Price);
    }

    public virtual void OnClickBuy()
    {
        // Sends the shop entry Id, not PropId, and the quantity parsed from the TotalAmount text.
        NetworkFactory.SendOperation(OperationCode.购买,
            Id,
            System.Convert.ToInt32(TotalAmount));
    }

    protected override void OnStart()
    {
        AddAmountCommand = new DelegateCommand(OnAddAmount);
        ReduceAmountCommand = new DelegateCommand(OnReduceAmount);
        BuyCommand = new DelegateCommand(OnClickBuy);

        // Clearing makes OnStart rebuild the list rather than append to it.
        ViewModelList.Clear();
        ShowRightDetail = false;

        foreach (var meta in MetaTable<ShopItemObject>.ItemList.Where(p => p.SellerName == this.SellerName).ToList())
        {
            var vm = new ItemViewModel(meta);
            AddOne(vm);
        }

        // seller is null if no NPC's Name equals SellerName.
        seller = MetaTable<NpcObject>.ItemList.FirstOrDefault(p => p.Name==this.SellerName);
    }


    protected override void OnShowStart()
    {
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


    private int _id;

    public int Id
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

    private ICommand _buyCommand;

    public ICommand BuyCommand
    {
        get { return _buyCommand; }
        set { SetProperty(ref _buyCommand, value); }
    }

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    private void SetSinglePrice(int v)
    {
        // A price of 0 or less is shown and charged as 1.
        if (v <= 0) v = 1;

        SinglePrice = v.ToString();
        UpdateTotalPrice();
    }

    private void OnAddAmount()
    {
        // Empty text counts as 1, so the first increment gives 2. Non-numeric text makes
        // Convert.ToInt32 throw FormatException.
        if (string.IsNullOrEmpty(TotalAmount)) TotalAmount = "1";
        int a = System.Convert.ToInt32(TotalAmount);
        a++;

        SetTotalAmount(a);
    }

    void OnReduceAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount)) TotalAmount = "1";
        int a = System.Convert.ToInt32(TotalAmount);
        // From 1 this gives 0, which SetTotalAmount clamps back to 1.
        a--;
        SetTotalAmount(a);
    }

    private void SetTotalAmount(int v)
    {
        // Ignored until an item is selected, so TotalAmount stays unset before the first click.
        if (!ShowRightDetail)
            return;

        if (v <= 0) v = 1;
        // Clamps into 1..Amount, e.g. 0 becomes 1 and 100000 becomes 99999.
        if (v >= Amount) v = Amount;

        TotalAmount = v.ToString();
        Debug.LogFormat("this.TotalAmount is {0},{1},{2}", v, Amount, TotalAmount);

        UpdateTotalPrice();
    }

    void UpdateTotalPrice()
    {
        int amount = System.Convert.ToInt32(TotalAmount);
        int price = System.Convert.ToInt32(SinglePrice);
        Debug.LogFormat("amount={0},price={1}", amount, price);
        // The product is computed as long and capped at int.MaxValue.
        TotalPrice = (int)System.Math.Min((long)amount * price, int.MaxValue);
    }

    /// <summary>
    /// Text-field callback. Out-of-range text makes Convert.ToInt32 throw OverflowException before
    /// any clamping.
    /// </summary>
    public void OnAmountValueChanged(string v)
    {
        Debug.LogFormat("value changed to " + v);
        if (string.IsNullOrEmpty(v)) v = "1";
        int a = System.Convert.ToInt32(v);
        SetTotalAmount(a);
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
    /// Held as text for two-way binding with the input field; parsed back with Convert.ToInt32
    /// wherever it is used.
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
        get => _singlePrice;
        set => SetProperty(ref _singlePrice, value);
    }

    private int _totalPrice;

    public int TotalPrice
    {
        get { return _totalPrice; }
        set { SetProperty(ref _totalPrice, value); }
    }

    private int _amount;

    public int Amount
    {
        get { return _amount; }
        set { SetProperty(ref _amount, value); }
    }

    /// <summary>
    /// The seller NPC; its Position and Map decide when the hero has left the shop.
    /// </summary>
    private Hope.Common.Meta.Model.NpcObject seller;
}
