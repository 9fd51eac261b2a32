/*
 * Displays and sells the items of one named shop. The static Show loads the 货币商店 graph node and
 * filters the ShopItemObject meta table by exact shop name. It then hands the matches to the
 * singleton instance, which builds one ItemViewModel per row. Clicking a row selects only that row
 * and copies its data into the detail panel. The quantity commands and the text input all go
 * through SetTotalAmount, which clamps the count to 1..Amount and recomputes TotalPrice.
 * BuyCommand sends the selected Id and the quantity with the 购买道具 operation.
 */
using System;
using ExitGames.Client.Photon;
using Peppermint.DataBinding;
using Hope.Common.Code;
using System.Collections.Generic;
using Hope.Common.Meta;
using System.Linq;
using Hope.Common.Meta.Model;
using UnityEngine;

/// <summary>
/// 每个视图动态创建的视图模型必须标记为 public，否则 NotifyPropertyChange 的视图模型不会生成代码
/// </summary>

/// <summary>
/// 每个视图模型对应一个类，视图模型的类名必须和视图的名字以及挂载的脚本名字完全一致
/// </summary>
public class 视图_货币商店 : BaseViewModel<视图_货币商店>
{
  
    void OnEnable()
    {
        
    }

    void OnDisable()
    {
    
    }

    /// <summary>
    /// Reads the shop name from key 1 and routes it through the same static Show used by other
    /// views.
    /// </summary>
    private void On打开货币商店(EventData response)
    {
        string shopName;
        CurrencyTypeCode currency;
        GameUtils.TryReadDic(response.Parameters, (byte)1, out shopName);
        GameUtils.TryReadDic(response.Parameters, (byte)2, out currency);

        Show(shopName);
    }

    public static void Show(string shopName)
    {
        Debug.LogFormat("--- "+shopName);
        // The node is loaded before filtering, so it is loaded even when the shop turns out to be
        // empty.
        GraphNodeLoader.LoadNode("其他","货币商店");

        // == is an exact, case-sensitive string comparison. For example, Show("帮战积分") keeps only
        // rows whose ShopName is exactly 帮战积分.
        var modelList = MetaTable<ShopItemObject>.ItemList.Where(p => p.ShopName==shopName).ToList();
        
        // With no matches, the instance is not touched, so the previously shown list and selection
        // stay as they were.
        if (modelList.Count == 0)
        {
            Debug.LogError("未找到商店:"+shopName);
            return;
        }

        视图_货币商店.Instance.ShowItems(shopName, modelList);
    }

    private void ShowItems(string shopName,List<ShopItemObject> itemList)
    {
        // ShowRightDetail goes false before the rows are rebuilt; while it is false,
        // SetTotalAmount ignores every quantity change until a row is clicked.
        ShopName = shopName;
        ViewModelList.Clear();
        ShowRightDetail = false;
      
        foreach (var item in itemList)
        {
            ItemViewModel vm = new ItemViewModel(item);
            AddOne(vm);
        }
    }


     
    private bool _showRightDetail;

    public bool ShowRightDetail
    {
        get { return _showRightDetail; }
        set { SetProperty(ref _showRightDetail, value); }
    }

    protected void AddOne(ItemViewModel vm)
    {
        // The lambda captures the vm parameter, so each row's command selects that row.
        vm.ClickCommand = new DelegateCommand(() =>
        {
            OnClickItem(vm);
        });
        ViewModelList.Add(vm);
    }
    
    protected void OnClickItem(ItemViewModel vm)
    {
        // Every row is deselected before the clicked one is marked, which keeps at most one row
        // selected.
        foreach (var p in ViewModelList)
        {
            p.Selected = false;
        }

        vm.Selected = true;
       
        Id = vm.Id;

        PropName = vm.Name;
        Desc = vm.Desc;

        // Fixed upper bound for the quantity; SetTotalAmount clamps to it.
        Amount = 99999;

        Sprite =  vm.Sprite;
       
        // Must precede SetTotalAmount(1), which returns early while the detail panel is hidden.
        // SetTotalAmount also recomputes the price using the old SinglePrice, or 0 on the first
        // click since Convert.ToInt32 of a null string gives 0. SetSinglePrice then recomputes it
        // with this row's price.
        ShowRightDetail = true;

        SetTotalAmount(1);
        SetSinglePrice(vm.Price);
    }

    /// <summary>
    /// Id and TotalAmount are the values copied in by the last OnClickItem and quantity change.
    /// </summary>
    public virtual void OnClickBuy()
    {
       
        //amount
        NetworkFactory.SendOperation(OperationCode.购买道具, new object[] {Id, Convert.ToInt32(TotalAmount)});
    }

    private string SellerName;

    protected override void OnStart()
    {
        // The commands exist only after OnStart; before that, the bound command properties are
        // null.
        AddAmountCommand = new DelegateCommand(OnAddAmount);
        ReduceAmountCommand = new DelegateCommand(OnReduceAmount);
        BuyCommand = new DelegateCommand(OnClickBuy);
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

    private void SetSinglePrice(int v)
    {
        // Non-positive prices are shown as 1. For example, a meta price of 0 becomes "1", and the
        // total then equals the quantity.
        if (v <= 0) v = 1;
        SinglePrice = v.ToString();
        UpdateTotalPrice();
    }

    private void OnAddAmount()
    {
        // An empty quantity counts as 1, so the first press goes from empty to 2.
        if (string.IsNullOrEmpty(TotalAmount))
            TotalAmount = "1";
        int v = Convert.ToInt32(TotalAmount);
        v++;
        SetTotalAmount(v);
    }

    private void OnReduceAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount))
            TotalAmount = "1";
        // From 1, this yields 0, which SetTotalAmount raises back to 1.
        int v = Convert.ToInt32(TotalAmount);
        v--;
        SetTotalAmount(v);
    }

    private void SetTotalAmount(int v)
    {
        if (!ShowRightDetail)
            return;
        // Clamps to the range 1..Amount. For example, 0 becomes 1, and 100000 becomes 99999 after
        // a click has set Amount to 99999.
        if (v <= 0) v = 1;
        if (v >= Amount) v = Amount;
        TotalAmount = v.ToString();
        Debug.LogFormat("this.TotalAmount is {0},{1},{2}",v,Amount,TotalAmount);
        UpdateTotalPrice();
    }

    private void UpdateTotalPrice()
    {
        // TotalAmount and SinglePrice are strings, so both must hold numbers before this runs.
        // The product is computed as long and capped at int.MaxValue.
        int a = Convert.ToInt32(TotalAmount);
        int b = Convert.ToInt32(SinglePrice);
        Debug.LogFormat("amount={0},price={1}", a, b);
        // For example, 99999 × 30000 = 2,999,970,000, which exceeds int.MaxValue, so TotalPrice
        // becomes 2,147,483,647.
        TotalPrice = (int)Math.Min((long)a * b, int.MaxValue);
    }

    /// <summary>
    /// Called with the raw input text. Empty text counts as 1, and non-numeric text makes
    /// Convert.ToInt32 throw FormatException before the clamp runs.
    /// </summary>
    public void OnAmountValueChanged(string v)
    {
        Debug.LogFormat("value changed to "+v);
        if (string.IsNullOrEmpty(v))
            v = "1";
        var x = Convert.ToInt32(v);
        SetTotalAmount(x);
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
    
    public class ItemViewModel : BindableObject
    {
        /// <summary>
        /// Id is the shop row id that OnClickBuy sends, while PropId is the id of the prop being
        /// sold. CurrencyName is the enum member name of the row's currency type.
        /// </summary>
        public ItemViewModel(ShopItemObject meta)
        {
            this.Id = meta.Id;
            this.Name = meta.PropMeta.Name;
            this.Desc = meta.PropMeta.Desc;
            this.PropId = meta.PropMeta.Id;
            this.Price = meta.Price;
            this.CurrencyName = meta.CurrencyType.ToString();
            Sprite = meta.PropMeta.Icon;
        }

        private int _id;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private string _desc;

        public string Desc
        {
            get { return _desc; }
            set { SetProperty(ref _desc, value); }
        }

        private int _price;

        public int Price
        {
            get { return _price; }
            set { SetProperty(ref _price, value); }
        }

        public short PropId;

        private bool _selected;

        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        private string _sprite;

        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }

        private string _currencyName;

        public string CurrencyName
        {
            get { return _currencyName; }
            set { SetProperty(ref _currencyName, value); }
        }

        private bool _isUiReady;

        /// <summary>
        /// Not set anywhere in this class.
        /// </summary>
        public bool IsUiReady
        {
            get { return _isUiReady; }
            set { SetProperty(ref _isUiReady, value); }
        }
    }

    private string _shopName;

    public string ShopName
    {
        get { return _shopName; }
        set { SetProperty(ref _shopName, value); }
    }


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

    private int _amount;

    /// <summary>
    /// Maximum purchasable quantity, set to 99999 by each item click.
    /// </summary>
    public int Amount
    {
        get { return _amount; }
        set { SetProperty(ref _amount, value); }
    }

    private int _id;

    /// <summary>
    /// Shop row id of the selected item, copied in by OnClickItem and sent by OnClickBuy.
    /// </summary>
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

    /// <summary>
    /// Cleared and refilled by ShowItems each time a shop with at least one item is shown.
    /// </summary>
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    private ICommand _buyCommand;

    public ICommand BuyCommand
    {
        get { return _buyCommand; }
        set { SetProperty(ref _buyCommand, value); }
    }
}
