/*
 * Drives the screen for relisting items the player already has on the trade market. Show loads the
 * screen and stores the listing to preselect, and each show sends a query for listed items. A
 * 交易_查询已上架 event rebuilds ViewModelList and selects a row. Selecting a row copies its details into
 * the bound Selected* properties, resets the quantity and asks the server for a price range; a
 * 交易_获取价格区间 event replaces the price bounds and proposes a price. Quantity and unit price are kept
 * as strings clamped by SetTotalAmount and SetSinglePrice, each of which recomputes TotalPrice,
 * and the sell and take-back commands send the selected listing id.
 */
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class 视图_交易_重新上架 : BaseViewModel<视图_交易_重新上架>
{
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    /// <summary>
    /// Upper bound on the quantity field; SetTotalAmount also caps the quantity at the selected
    /// listing's own amount, so the lower of the two limits applies.
    /// </summary>
    public int 最多售卖数量 = 999;
    /// <summary>
    /// Lower and upper unit price bounds used by SetSinglePrice; these are only starting values,
    /// and each 交易_获取价格区间 event replaces them.
    /// </summary>
    public int 最低售卖价格 = 4;
    public int 最高售卖价格 = 200000;

    /// <summary>
    /// _selectedItem is the row the commands act on; SelectedId is the listing id to reselect when
    /// the list is rebuilt, and Show sets it.
    /// </summary>
    ItemViewModel _selectedItem;
    public ObjectId SelectedId;

    /// <summary>
    /// Listeners are registered only while the component is enabled and removed in OnDisable with
    /// the same handlers, so events that arrive while it is disabled are not handled here.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.交易_查询已上架, 交易_列出已上架物品);
        NetworkFactory.AddSubEventListener(SubEventCode.交易_重新上架, On交易_重新上架);
        NetworkFactory.AddSubEventListener(SubEventCode.交易_获取价格区间, On交易_获取价格区间);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.交易_查询已上架, 交易_列出已上架物品);
        NetworkFactory.RemoveSubEventListener(SubEventCode.交易_重新上架, On交易_重新上架);
        NetworkFactory.RemoveSubEventListener(SubEventCode.交易_获取价格区间, On交易_获取价格区间);
    }

    /// <summary>
    /// A relist event carries the listing id under key 1; Show reloads the screen and stores that
    /// id so the refreshed list reselects the same listing.
    /// </summary>
    void On交易_重新上架(ExitGames.Client.Photon.EventData response)
    {
         GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        Show(id);
    }

    /// <summary>
    /// Keys 1, 2 and 3 hold the minimum, maximum and suggested price. The bounds are stored before
    /// SetSinglePrice runs, so the suggestion is clamped to the new range: min 10, max 50 and
    /// suggestion 60 give a price of 50.
    /// </summary>
    void On交易_获取价格区间(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out int min);
        GameUtils.TryReadDic(response.Parameters, 2, out int max);
        GameUtils.TryReadDic(response.Parameters, 3, out int recommend);
        最低售卖价格 = min;
        最高售卖价格 = max;
        SetSinglePrice(recommend);
    }

    /// <summary>
    /// Opens the detail view for the selected row using its prop instance id (PropId) and meta, not
    /// the listing id.
    /// </summary>
    public void 点击物品()
    {
        if (_selectedItem == null)
            return;

        Debug.LogFormat($"-------- _selectedItem.Id = {_selectedItem.Id}");
        视图_道具实例详情.Show(_selectedItem.PropId, _selectedItem.Meta, ObjectId.Empty);
    }

    /// <summary>
    /// Each entry is a byte-keyed dictionary: 1 listing id, 2 prop type id, 3 amount, 4 prop
    /// instance id. The list is cleared first, so it mirrors only the latest reply.
    /// </summary>
    void 交易_列出已上架物品(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out System.Collections.IList viewModelList);
        Debug.LogFormat("交易_列出已上架物品 {0}", viewModelList.Count);

        ViewModelList.Clear();
        foreach (Dictionary<byte, object> item in viewModelList)
        {
            GameUtils.TryReadDic(item, 1, out ObjectId id);
            GameUtils.TryReadDic(item, 2, out short propId);
            GameUtils.TryReadDic(item, 3, out int amount);
            GameUtils.TryReadDic(item, 4, out ObjectId propInstanceId);
            AddItem(id, propId, amount, propInstanceId);
        }

        // Prefers the listing stored by Show and falls back to the first row when that id is
        // absent; with an empty list no row is selected.
        var vm = ViewModelList.FirstOrDefault(p => p.Id == SelectedId) ?? ViewModelList.FirstOrDefault();
        if (vm != null)
            OnClickItem(vm);
    }

    /// <summary>
    /// Rows whose type id has no PropObject in the meta table are dropped. Every row gets a
    /// placeholder price of 100, and its click command captures that row so clicking it selects it.
    /// </summary>
    void AddItem(ObjectId id, short propTypeId, int amount, ObjectId propId)
    {
        var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
        if (meta != null)
        {
            ItemViewModel vm = new ItemViewModel(id, meta, amount, 100, propId);
            vm.ClickCommand = new DelegateCommand(delegate
            {
                OnClickItem(vm);
            });

            ViewModelList.Add(vm);
        }
    }

    /// <summary>
    /// Clears every row's Selected flag first so only one row is highlighted.
    /// </summary>
    void OnClickItem(ItemViewModel vm)
    {
        foreach (var v in ViewModelList)
        {
            v.Selected = false;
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
        // This call comes after _selectedItem is set because SetTotalAmount returns early while no
        // row is selected; it resets the quantity to 1 for each newly chosen row.
        SetTotalAmount(1);

        // Asks the server for the price range of this item type, keyed by the meta id rather than
        // the listing id.
        NetworkFactory.SendOperationEvent(OperationEventCode.交易_物品下架价格范围, vm.Meta.Id);
    }

    public ICommand SellCommand { get => _sellCommand; set => SetProperty(ref _sellCommand, value); }
    public ICommand ReceiveCommand { get => _receiveCommand; set => SetProperty(ref _receiveCommand, value); }
    public ICommand AddAmountCommand { get => _addAmountCommand; set => SetProperty(ref _addAmountCommand, value); }
    public ICommand ReduceAmountCommand { get => _reduceAmountCommand; set => SetProperty(ref _reduceAmountCommand, value); }
    public ICommand AddPriceCommand { get => _addPriceCommand; set => SetProperty(ref _addPriceCommand, value); }
    public ICommand ReducePriceCommand { get => _reducePriceCommand; set => SetProperty(ref _reducePriceCommand, value); }

    ICommand _sellCommand;
    ICommand _receiveCommand;
    ICommand _addAmountCommand;
    ICommand _reduceAmountCommand;
    ICommand _addPriceCommand;
    ICommand _reducePriceCommand;

    /// <summary>
    /// The commands are created here, so the bound buttons do nothing before OnStart has run; the
    /// list stays empty until a listed-items event fills it.
    /// </summary>
    protected override void OnStart()
    {
        ViewModelList.Clear();

        SellCommand = new DelegateCommand(OnClickSell);
        ReceiveCommand = new DelegateCommand(OnClickReceive);

        AddAmountCommand = new DelegateCommand(OnAddAmount);
        ReduceAmountCommand = new DelegateCommand(OnReduceAmount);
        AddPriceCommand = new DelegateCommand(OnAddPrice);
        ReducePriceCommand = new DelegateCommand(OnReducePrice);
    }

    void OnClickReceive()
    {
        if (_selectedItem != null)
        { 
            Debug.LogFormat("取回 {0}", _selectedItem.Name);
            // Sends the listing id of the selected row; with nothing selected no request is made.
            NetworkFactory.SendOperationEvent(OperationEventCode.交易_重新上架_道具取回, _selectedItem.Id);
        }
    }


    /// <summary>
    /// An empty price field is treated as 1 before stepping. For example, an empty field followed
    /// by reduce gives 0, which SetSinglePrice raises to the minimum price (4 by default).
    /// </summary>
    void OnReducePrice()
    {
        if (string.IsNullOrEmpty(SinglePrice))
        {
            SinglePrice = "1";
        }

        int amount = Convert.ToInt32(SinglePrice);
        amount --;
        SetSinglePrice(amount);
    }

    void OnAddPrice()
    {
        if (string.IsNullOrEmpty(SinglePrice))
        {
            SinglePrice = "1";
        }

        int amount = Convert.ToInt32(SinglePrice);
        amount++;
        SetSinglePrice(amount);
    }

    /// <summary>
    /// The quantity steppers follow the same pattern; SetTotalAmount clamps the result, so reducing
    /// from 1 stays at 1.
    /// </summary>
    void OnReduceAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }

        int amount = Convert.ToInt32(TotalAmount);
        amount--;
        SetTotalAmount(amount);
    }

    /// <summary>
    /// Sends the listing id, the computed total (not the unit price) and the quantity.
    /// </summary>
    void OnClickSell()
    {
        if (_selectedItem != null)
        {
            Debug.LogFormat("resell price is " + TotalPrice);
            // TotalAmount is parsed again here, so the quantity sent is the clamped value that
            // SetTotalAmount last wrote.
            NetworkFactory.SendOperationEvent(OperationEventCode.交易_重新上架, _selectedItem.Id, TotalPrice, Convert.ToInt32(TotalAmount));
        }
    }

    void OnAddAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }

        int amount = Convert.ToInt32(TotalAmount);
        amount ++;
        SetTotalAmount(amount);
    }

    /// <summary>
    /// Handles typed input: empty text becomes 1, and the value then goes through the same clamping
    /// as the buttons.
    /// </summary>
    public void OnAmountValueChanged(string v)
    {
        Debug.LogFormat("value changed to " + v);
        if(string.IsNullOrEmpty(v))
        {
            v = "1";
        }

        int amount = Convert.ToInt32(v);
        SetTotalAmount(amount);
    }

    public void OnPriceValueChanged(string v)
    {
        Debug.LogFormat("price changed to " + v);
        if (string.IsNullOrEmpty(v))
        {
            v = "1";
        }
        int amount = Convert.ToInt32(v);
        SetSinglePrice(amount);
    }

    /// <summary>
    /// Clamps in order: at least 1, at most the listing's amount, at most 最多售卖数量. Listing amount 5
    /// and input 8 give 5; amount 1500 and input 1200 give 999; input 0 gives 1.
    /// </summary>
    void SetTotalAmount(int v)
    {
        if (_selectedItem == null)
            return;

        if (v <= 0)
            v = 1;

        if (v >= _selectedItem.Amount)
            v = _selectedItem.Amount;

        if (v >= 最多售卖数量)
            v = 最多售卖数量;

        TotalAmount = v.ToString();
        UpdateTotalPrice();
    }

    /// <summary>
    /// Unlike SetTotalAmount, this also runs when no row is selected. With bounds 4 and 200000,
    /// input 3 gives 4 and input 250000 gives 200000.
    /// </summary>
    void SetSinglePrice(int v)
    {
        if (v <= 最低售卖价格)
            v = 最低售卖价格;

        if (v >= 最高售卖价格)
            v = 最高售卖价格;

        SinglePrice = v.ToString();
        UpdateTotalPrice();
    }

    /// <summary>
    /// Recomputes from the two string fields. While either one is still null, Convert.ToInt32
    /// yields 0, so TotalPrice stays 0 until both are set. Amount "3" and price "10" give 30.
    /// </summary>
    void UpdateTotalPrice()
    {
        int amount = Convert.ToInt32(TotalAmount);
        int price = Convert.ToInt32(SinglePrice);
        Debug.LogFormat("amount={0},price={1}", amount, price);
        TotalPrice = amount * price;
    }

    public string TotalAmount { get => _totalAmount; set => SetProperty(ref _totalAmount, value); }
    public string SinglePrice { get => _singlePrice; set => SetProperty(ref _singlePrice, value); }
    public int TotalPrice { get => _totalPrice; set => SetProperty(ref _totalPrice, value); }
    public int SelectedAmount { get => _selectedAmount; set => SetProperty(ref _selectedAmount, value); }
    public int SelectedPrice { get => _selectedPrice; set => SetProperty(ref _selectedPrice, value); }
    public string SelectedName { get => _selectedName; set => SetProperty(ref _selectedName, value); }
    public string SelectedDesc { get => _selectedDesc; set => SetProperty(ref _selectedDesc, value); }
    public string SelectedSprite { get => _selectedSprite; set => SetProperty(ref _selectedSprite, value); }
    public bool ShowSBLabel { get => _showSBLabel; set => SetProperty(ref _showSBLabel, value); }
    public bool ShowXQLabel { get => _showXQLabel; set => SetProperty(ref _showXQLabel, value); }
    public string Label { get => _label; set => SetProperty(ref _label, value); }

    string _totalAmount;
    string _singlePrice;
    int _totalPrice;

    int _selectedAmount;
    int _selectedPrice;
    string _selectedName;
    string _selectedDesc;
    string _selectedSprite;
    bool _showSBLabel = false;
    bool _showXQLabel = false;
    string _label;

    /// <summary>
    /// SelectedId is set after the node load, and 交易_列出已上架物品 reads it when it rebuilds the list.
    /// </summary>
    public static void Show(ObjectId id)
    {
        GraphNodeLoader.LoadNode("交易市场", "重新上架");
        Instance.SelectedId = id;
    }

    /// <summary>
    /// Each show sends the listed-items query; the list itself is built when a 交易_查询已上架 event
    /// arrives.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.交易_查询已上架);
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
    /// One listed item. Id is the listing id used in trade requests, and PropId is the prop
    /// instance id used by the detail view. ShowAmount is true only for stackable types (Stack
    /// above 1). The 神兵 and 仙器 types look up a display label in their own meta table; the label
    /// stays null when no row matches, but the matching flag is still set.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ItemViewModel(ObjectId id, PropObject meta, int amount, int price, ObjectId propId)
        {
            Id = id;
            PropId = propId;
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
                var sbMeta = Hope.Common.Meta.MetaTable<Hope.Common.Meta.Model.SBObject>.ItemList.FirstOrDefault(p => p.PropTypeId == Meta.Id);
                Label = sbMeta?.DisplayName;
                ShowSBLabel = true;
            }
            else if (Meta.FunctionTypeName == "仙器")
            {
                var xqMeta = Hope.Common.Meta.MetaTable<Hope.Common.Meta.Model.XQObject>.ItemList.FirstOrDefault(p => p.PropTypeId == Meta.Id);
                Label = xqMeta?.DisplayName;
                ShowXQLabel = true;
            }
        }

        public ObjectId PropId;
        public ObjectId Id;
        public PropObject Meta;
        public string Name { get => _name; set => SetProperty(ref _name, value, false); }
        public string Desc { get => _desc; set => SetProperty(ref _desc, value, false); }
        public int Amount { get => _amount; set => SetProperty(ref _amount, value, false); }
        public int Price { get => _price; set => SetProperty(ref _price, value, false); }
        public bool Selected { get => _selected; set => SetProperty(ref _selected, value, false); }
        public ICommand ClickCommand { get => _clickCommand; set => SetProperty(ref _clickCommand, value, false); }
        public string Sprite { get => _sprite; set => SetProperty(ref _sprite, value, false); }
        public bool ShowSBLabel { get => _showSBLabel; set => SetProperty(ref _showSBLabel, value, false); }
        public bool ShowXQLabel { get => _showXQLabel; set => SetProperty(ref _showXQLabel, value, false); }
        public string Label { get => _label; set => SetProperty(ref _label, value, false); }
        public bool ShowAmount { get => _showAmount; set => SetProperty(ref _showAmount, value, false); }

        string _name;
        string _desc;
        int _amount;
        int _price;
        bool _selected;
        ICommand _clickCommand;
        string _sprite;
        bool _showSBLabel = false;
        bool _showXQLabel = false;
        string _label;
        bool _showAmount;
    }

    /// <summary>
    /// Holds a category name with a selection flag and a click command for binding;
    /// SubCategoryViewModel has the same shape.
    /// </summary>
    public class CategoryViewModel : BindableObject
    {
        public CategoryViewModel(string cName)
        {
            Category = cName;
        }

        public string Category { get => _category; set => SetProperty(ref _category, value, false); }

        string _category;

        public Peppermint.DataBinding.ICommand ClickCommand { get => _clickCommand; set => SetProperty(ref _clickCommand, value, false); }

        Peppermint.DataBinding.ICommand _clickCommand;

        public bool Selected { get => _selected; set => SetProperty(ref _selected, value, false); }

        bool _selected;
    }

    public class SubCategoryViewModel : BindableObject
    {
        public SubCategoryViewModel(string cName)
        {
            Category = cName;
        }

        public string Category { get => _category; set => SetProperty(ref _category, value, false); }

        string _category;

        public Peppermint.DataBinding.ICommand ClickCommand { get => _clickCommand; set => SetProperty(ref _clickCommand, value, false); }

        Peppermint.DataBinding.ICommand _clickCommand;

        public bool Selected { get => _selected; set => SetProperty(ref _selected, value, false); }

        bool _selected;

    }
}
