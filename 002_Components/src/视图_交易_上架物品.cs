/*
 * Lists the player's unlisted items so one can be put up for sale with a clamped quantity and unit
 * price. Show records the item to preselect and loads the node, and OnShowStart asks the server
 * for the unlisted items. The list response rebuilds ViewModelList, and selecting a row copies its
 * details, resets the quantity to 1 and requests that item type's price range. The range response
 * sets the price bounds and the starting price. Quantity and price are stored as text, and every
 * change passes through SetTotalAmount or SetSinglePrice, which clamp the value and recompute
 * TotalPrice. Selling sends the item id, quantity and unit price once the totals pass a
 * two-billion cap.
 */
using System;
using System.Collections.Generic;

using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using System.Collections;
using System.Linq;

public class 视图_交易_上架物品 : BaseViewModel<视图_交易_上架物品>
{
    private Func<string, int, char, char> playerNameValidate;

    public Func<string, int, char, char> PlayerNameValidate
    {
        get => playerNameValidate;
        set => SetProperty(ref playerNameValidate, value);
    }
    
    private void OnEnable()
    {
        // Every listener added here has a matching removal in OnDisable, so events reach this view
        // only while it is enabled.
        NetworkFactory.AddSubEventListener(SubEventCode.交易_列出未上架物品,交易_列出未上架物品);
        NetworkFactory.AddSubEventListener(SubEventCode.界面_打开摆摊, On界面_打开摆摊);
        NetworkFactory.AddSubEventListener(SubEventCode.交易_物品上架, 交易_物品上架);
        NetworkFactory.AddSubEventListener(SubEventCode.交易_获取价格区间, On交易_获取价格区间);
    }

    private void 交易_物品上架(EventData response)
    {
        // The confirmation carries the listed item's id at key 1, and Show records it so that row
        // is preselected when the list is next rebuilt.
        response.Parameters.TryReadDic(1, out ObjectId itemId);
        Show(itemId);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.交易_列出未上架物品, 交易_列出未上架物品);
        NetworkFactory.RemoveSubEventListener(SubEventCode.界面_打开摆摊, On界面_打开摆摊);
        NetworkFactory.RemoveSubEventListener(SubEventCode.交易_物品上架, 交易_物品上架);
        NetworkFactory.RemoveSubEventListener(SubEventCode.交易_获取价格区间, On交易_获取价格区间);
    }
    
    private void On交易_获取价格区间(EventData response)
    {
        // Keys 1, 2 and 3 hold the minimum, maximum and current price. The bounds are stored
        // before SetSinglePrice so the current price is clamped against the new range.
        response.Parameters.TryReadDic(1, out int minPrice);
        response.Parameters.TryReadDic(2, out int maxPrice);
        response.Parameters.TryReadDic(3, out int currentPrice);

        最低售卖价格 = minPrice;
        最高售卖价格 = maxPrice;
        SetSinglePrice(currentPrice);
    }

    public void 点击物品()
    {
        if (_selectedItem == null)
        {
            return;
        }

        // Opens the detail view for the highlighted row, passing ObjectId.Empty and false as the
        // remaining arguments.
        视图_道具实例详情.Show(_selectedItem.Id, _selectedItem.Meta, ObjectId.Empty, false);
    }
    
    private void On界面_打开摆摊(EventData response)
    {
        response.Parameters.TryReadDic(1, out ObjectId itemId);
        Show(itemId);
    }

    private void 交易_列出未上架物品(EventData response)
    {
        // Each entry is a byte-keyed dictionary: key 1 is the instance id, key 2 the prop type id
        // and key 3 the amount. Entries whose type id is not in the meta table are skipped by
        // AddItem.
        response.Parameters.TryReadDic(1, out IList props);
        Debug.LogFormat("交易_列出未上架物品 {0}",props.Count);
        ViewModelList.Clear();
        foreach (Dictionary<byte,object> prop in props)
        {
            prop.TryReadDic(1, out ObjectId id);
            prop.TryReadDic(2, out short propTypeId);
            prop.TryReadDic(3, out int amount);

            AddItem(id, propTypeId, amount);
        }
        
        // 装选中的道具
        var vm = ViewModelList.FirstOrDefault(p => p.Id == SelectedId) ?? ViewModelList.FirstOrDefault();
        // The row matching SelectedId is preferred, then the first row. For an empty list nothing
        // is selected, and _selectedItem keeps its earlier value.
        if (vm != null)
        {
            OnClickItem(vm);
        }
    }
    /// <summary>
    /// 添加一项
    /// </summary>
    /// <param name="id"></param>
    /// <param name="propTypeId"></param>
    /// <param name="amount"></param>
    private void AddItem(ObjectId id, short propTypeId, int amount)
    {
        // Every row gets a placeholder price of 100. Its click command captures that row's view
        // model, so clicking it runs OnClickItem for exactly that row.
        var prop = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
        if (prop == null)
        {
            return;
        }
        ItemViewModel vm = new ItemViewModel(id, prop, amount, 100);
        vm.ClickCommand = new DelegateCommand(() =>
        {
            OnClickItem(vm);
        });
        ViewModelList.Add(vm);
    }
    
    private ItemViewModel _selectedItem;
    /// <summary>
    /// Written by Show before the list arrives and read when the list is rebuilt to choose the
    /// initial selection.
    /// </summary>
    public ObjectId SelectedId;
    /// <summary>
    /// Clears every other row's flag so only one row is highlighted, then copies the row's details
    /// into the page properties. Quantity is reset to 1 through the usual clamp. On the first
    /// selection SinglePrice is still null, which Convert.ToInt32 turns into 0, so TotalPrice shows
    /// 0 until the price-range response arrives.
    /// </summary>
    private void OnClickItem(ItemViewModel vm)
    {
        foreach (var item in ViewModelList)
        {
            item.Selected = false;
        }
        vm.Selected = true;
        _selectedItem = vm;
        SelectedAmount = vm.Amount;
        SelectedDesc = vm.Meta.Desc;
        SelectedName = vm.Meta.Name;
        SelectedPrice = vm.Price;
        SelectedSprite = vm.Meta.Icon;
        ShowSBLabel = vm.ShowSBLabel;
        ShowXQLabel = vm.ShowXQLabel;
        Label = vm.Label;
        SetTotalAmount(1);

        NetworkFactory.SendOperationEvent(OperationEventCode.交易_获取价格区间, new object[] {vm.Meta.Id});

    }

    protected override void OnStart()
    {
        // Commands are created here, so the buttons bound to them have no command before OnStart
        // runs.
        SellCommand = new DelegateCommand(OnClickSell);
        AddAmountCommand = new DelegateCommand(OnAddAmount);
        ReduceAmountCommand = new DelegateCommand(OnReduceAmount);

        AddPriceCommand = new DelegateCommand(OnAddPrice);
        ReducePriceCommand = new DelegateCommand(OnReducePrice);
    }



    private void OnReducePrice()
    {
        // An empty field counts as "1" before stepping down. The result still passes through
        // SetSinglePrice, so with the default minimum, 4 becomes 3 and is clamped back to 4.
        if (string.IsNullOrEmpty(SinglePrice))
        {
            SinglePrice = "1";
        }
        int amount = Convert.ToInt32(SinglePrice);
        amount--;
        SetSinglePrice(amount);
    }

    private void OnAddPrice()
    {
        if (string.IsNullOrEmpty(SinglePrice))
        {
            SinglePrice = "1";
        }
        int amount = Convert.ToInt32(SinglePrice);
        amount++;
         SetSinglePrice(amount);

    }

    private void OnReduceAmount()
    {
        // An empty field counts as "1". Stepping down from 1 gives 0, which SetTotalAmount raises
        // back to 1.
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }
        int amount = Convert.ToInt32(TotalAmount);
        amount--;
        SetTotalAmount(amount);
    }

    private void OnClickSell()
    {

        if (_selectedItem != null)
        {
            UnityEngine.Debug.LogFormat("出售 {0}",_selectedItem.Name);

            // The product is computed as a long so it cannot overflow before the check. For
            // example, 200000 × 999 = 199,800,000 passes. The cap also keeps the unit price within
            // int range for the cast in the request. Nothing is sent when no row is selected.
            long sinP = Convert.ToInt64(SinglePrice);
            int taM = Convert.ToInt32(TotalAmount);

            long totalP = sinP * taM;

            if (sinP >= 2000000000 || totalP >= 2000000000)
            {
                视图_冒泡消息.ShowMessage("物品单价和总价不能超过20亿");
                return;
            }

            NetworkFactory.SendOperationEvent(OperationEventCode.交易_上架物品, new object[] { _selectedItem.Id, Convert.ToInt32(TotalAmount),(int)sinP });

        }
        
    }

    private void OnAddAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }
        int amount = Convert.ToInt32(TotalAmount);
        amount++;
        SetTotalAmount(amount);


    }

    /// <summary>
    /// Input-field handler: empty text becomes 1, and the clamped result is written back to
    /// TotalAmount, which replaces the typed text.
    /// </summary>
    public void OnAmountValueChanged(string v)
    {
        UnityEngine.Debug.LogFormat("value changed to "+v);
        if (string.IsNullOrEmpty(v))
        {
            v = "1";
        }
        int amount = Convert.ToInt32(v);
        SetTotalAmount(amount);

    }

    /// <summary>
    /// Empty text becomes 1, then SetSinglePrice clamps it to the current bounds and writes it
    /// back.
    /// </summary>
    public void OnPriceValueChanged(string v)
    {
        UnityEngine.Debug.LogFormat("price changed to " + v);
        if (string.IsNullOrEmpty(v))
        {
            v = "1";
        }
        int amount = Convert.ToInt32(v);
        SetSinglePrice(amount);
    }
    /// <summary>
    /// The quantity cap is fixed. The price bounds are only defaults, replaced by each price-range
    /// response.
    /// </summary>
    public int 最多售卖数量 = 999;
    public int 最低售卖价格 = 4;
    public int 最高售卖价格 = 200000;

    /// <summary>
    /// Clamps to at least 1, then to the owned amount, then to 最多售卖数量. For example, owning 5 and
    /// entering 20 gives 5, and owning 2000 and entering 1500 gives 999. It does nothing when no
    /// row is selected.
    /// </summary>
    private void SetTotalAmount(int v)
    {
        if (_selectedItem == null)
            return;
        
        if (v <= 0)
        {
            v = 1;
        }
        if (v >= _selectedItem.Amount)
        {
            v = _selectedItem.Amount;
        }

        if (v >= 最多售卖数量)
        {
            v = 最多售卖数量;
        }
        TotalAmount = v.ToString();
        UnityEngine.Debug.LogFormat("this.TotalAmount is {0},{1},{2}",v, _selectedItem.Amount, TotalAmount);
        UpdateTotalPrice();
    }

    /// <summary>
    /// Clamps between the two price bounds; with the defaults, 0 becomes 4 and 300000 becomes
    /// 200000. Unlike SetTotalAmount, it runs even with no selection.
    /// </summary>
    private void SetSinglePrice(int v)
    {
        if (v <= 最低售卖价格)
        {
            v = 最低售卖价格;
        }
        if (v >= 最高售卖价格)
        {
            v = 最高售卖价格;
        }
        SinglePrice = v.ToString();
        UpdateTotalPrice();
    }
    
    private string _totalAmount;
    /// <summary>
    /// Kept as text and parsed back on every use by UpdateTotalPrice and the button handlers.
    /// </summary>
    public string TotalAmount {
        get => _totalAmount;
        set => SetProperty(ref _totalAmount, value);
    }
    
    private string _singlePrice;
    public string SinglePrice {
        get => _singlePrice;
        set => SetProperty(ref _singlePrice, value);
    }

    private int _totalPrice;
    public int TotalPrice { get => _totalPrice;
        set => SetProperty(ref _totalPrice, value);
    }
    
    /// <summary>
    /// Multiplies as int; within the clamps the largest product, 999 × 200000 = 199,800,000, fits.
    /// A null amount or price parses as 0.
    /// </summary>
    private void UpdateTotalPrice()
    {
        int totalAmount = Convert.ToInt32(TotalAmount);
        int singlePrice = Convert.ToInt32(SinglePrice);
        TotalPrice = totalAmount * singlePrice;
    }

    private ICommand _sellCommand;
    public ICommand SellCommand
    {
        get { return _sellCommand; }
        set { SetProperty(ref _sellCommand, value); }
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

    private ICommand _addPriceCommand;
    public ICommand AddPriceCommand
    {
        get { return _addPriceCommand; }
        set { SetProperty(ref _addPriceCommand, value); }
    }

    private ICommand _reducePriceCommand;
    public ICommand ReducePriceCommand
    {
        get { return _reducePriceCommand; }
        set { SetProperty(ref _reducePriceCommand, value); }
    }

    /// <summary>
    /// Loads the node, then stores the id on the shared Instance. The id is used when the
    /// unlisted-items response triggered by OnShowStart arrives.
    /// </summary>
    public static void Show(ObjectId id)
    {
        GraphNodeLoader.LoadNode("交易市场", "上架物品");
        Instance.SelectedId = id;
    }

    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.交易_列出未上架物品);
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
    /// One row of the item list. The amount is shown only for stackable types, those with Stack
    /// above 1. 神兵 and 仙器 types take their label from the matching meta table by PropTypeId, and
    /// the label is null when no entry matches. Desc is not set by the constructor.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
        public PropObject Meta;
        public ItemViewModel(ObjectId id, PropObject meta, int amount, int price)
        {
            Id = id;
            Meta = meta;
            Amount = amount;
            Name = meta.Name;
            Sprite = meta.Icon;
            Price = price;
            if (Meta.Stack > 1)
            {
                ShowAmount = true;
            }
            else
            {
                ShowAmount = false;
            }

            if (Meta.FunctionTypeName == "神兵")
            {
                SBObject sb = MetaTable<SBObject>.ItemList.FirstOrDefault(p => p.PropTypeId == this.Meta.Id);
                this.Label = sb?.DisplayName;
                this.ShowSBLabel = true;
            }
            else if (Meta.FunctionTypeName == "仙器")
            {
                XQObject xq = MetaTable<XQObject>.ItemList.FirstOrDefault(p => p.PropTypeId == this.Meta.Id);
                this.Label = xq?.DisplayName;
                this.ShowXQLabel = true;
            }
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

        

        private int _amount;
        public int Amount
        {
            get { return _amount; }
            set { SetProperty(ref _amount, value); }
        }


        private int _price;

        public int Price
        {
            get { return _price; }
            set { SetProperty(ref _price, value); }
        }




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
        
        private bool _showSBLabel;
        public bool ShowSBLabel
        {
            get { return _showSBLabel; }
            set { SetProperty(ref _showSBLabel, value); }
        }

        private bool _showXQLabel;
        public bool ShowXQLabel
        {
            get { return _showXQLabel; }
            set { SetProperty(ref _showXQLabel, value); }
        }

        private string _label;
        public string Label
        {
            get { return _label; }
            set { SetProperty(ref _label, value); }
        }

       
        private bool _showAmount;
        public bool ShowAmount
        {
            get { return _showAmount; }
            set { SetProperty(ref _showAmount, value); }
        }

    }

    /// <summary>
    /// Cleared and refilled on every unlisted-items response.
    /// </summary>
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    private int _selectedAmount;
    public int SelectedAmount
    {
        get => _selectedAmount;
        set => SetProperty(ref _selectedAmount, value);
    }
        
    private int _selectedPrice;
    public int SelectedPrice
    {
        get => _selectedPrice;
        set => SetProperty(ref _selectedPrice, value);
    }
    
    private string _selectedName;
    public string SelectedName
    {
        get => _selectedName;
        set => SetProperty(ref _selectedName, value);
    }
    
    private string _selectedDesc;
    public string SelectedDesc
    {
        get => _selectedDesc;
        set => SetProperty(ref _selectedDesc, value);
    }
    
    private string _selectedSprite;
    public string SelectedSprite
    {
        get => _selectedSprite;
        set => SetProperty(ref _selectedSprite, value);
    }

    private bool _showSBLabel;
    public bool ShowSBLabel
    {
        get => _showSBLabel;
        set => SetProperty(ref _showSBLabel, value);
    }
    
    private bool _showXQLabel;
    public bool ShowXQLabel
    {
        get => _showXQLabel;
        set => SetProperty(ref _showXQLabel, value);
    }

    private string _label;
    public string Label
    {
        get => _label;
        set => SetProperty(ref _label, value);
    }

    /// <summary>
    /// Holds a category name with a click command and a selection flag for binding.
    /// </summary>
    public class CategoryViewModel : BindableObject
    {
        public CategoryViewModel(string cName)
        {
            this.Category = cName;
        }
        private string _category;
        public string Category
        {
            get
            {
                return _category;
            }
            set
            {
                SetProperty(ref _category, value);
            }
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }
    }

    /// <summary>
    /// Same shape as CategoryViewModel: a name, a click command and a selection flag.
    /// </summary>
    public class SubCategoryViewModel : BindableObject
    {
        public SubCategoryViewModel(string cName)
        {
            Category = cName;
        }

        private string _category;
        public string Category
        {
            get
            {
                return _category;
            }
            set
            {
                SetProperty(ref _category, value);
            }
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }
    }



}
