/*
 * Lets the player pick one of their unlisted items, set a count and a unit price, and send a
 * listing request. Showing the view sends a request, and the reply rebuilds ViewModelList and
 * selects a row. Selecting a row copies its details into the Selected* properties and resets the
 * count and the price to 1. The buttons and the public value-changed handlers change the two text
 * properties through SetTotalAmount and SetSinglePrice, which clamp the value and then recompute
 * TotalPrice. OnClickSell parses the same texts and sends them with the row's Id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_集市_上架物品 : BaseViewModel<视图_集市_上架物品>
{
    public Func<string, int, char, char> PlayerNameValidate
    {
        get => playerNameValidate;
        set => SetProperty(ref playerNameValidate, value);
    }

    private Func<string, int, char, char> playerNameValidate;

    /// <summary>
    /// OnDisable removes this same handler, so it stays registered only while the component is
    /// enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.集市_获取未上架物品, On集市_获取未上架物品);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.集市_获取未上架物品, On集市_获取未上架物品);
    }

    /// <summary>
    /// Key 1 holds a list of dictionaries, each with the instance ObjectId at 1, the prop type id
    /// at 2 and the owned count at 3. The list is cleared first, so each reply replaces the rows
    /// instead of adding to them.
    /// </summary>
    private void On集市_获取未上架物品(EventData response)
    {
        response.Parameters.TryReadDic(1, out IList idList);
        Debug.LogFormat("On集市_获取未上架物品 {0}", idList.Count);
        ViewModelList.Clear();
        foreach (Dictionary<byte, dynamic> d in idList)
        {
            d.TryReadDic(1, out ObjectId insId);
            d.TryReadDic(2, out short propTypeId);
            d.TryReadDic(3, out int amount);
            AddItem(insId, propTypeId, amount);
        }
        // The selection stays on the row whose Id equals SelectedId if the new list still has it;
        // otherwise the first row is chosen. An empty list leaves the earlier Selected* values in
        // place.
        var selected =  ViewModelList.FirstOrDefault(p => p.Id == SelectedId) ?? ViewModelList.FirstOrDefault();
        if (selected != null)
        {
            OnClickItem(selected);
        }
    }

    /// <summary>
    /// A prop type id with no entry in the PropObject meta table gives no row, so the list can be
    /// shorter than the reply. The click command captures this vm, so each row selects itself.
    /// </summary>
    private void AddItem(ObjectId id, short propTypeId, int amount)
    {
        PropObject propObject = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
        if (propObject != null)
        {
            ItemViewModel vm = new ItemViewModel(id, propObject, amount, 100);
            vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });
            ViewModelList.Add(vm);
        }
    }

    public ObjectId SelectedId;
    
    private ItemViewModel _selectedItem;

    /// <summary>
    /// One row per unlisted item. Id is the instance id sent in the listing request, and
    /// OnClickItem copies Meta's Desc and Icon into the Selected* properties.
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
        }
        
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

        
        public int Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        
        public int Price
        {
            get => _price;
            set => SetProperty(ref _price, value);
        }

        
        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }

        private string _name;
        private string _desc;
        private int _amount;
        private int _price;
        private bool _selected;
        private ICommand _clickCommand;
        private string _sprite;
    }

    /// <summary>
    /// Every row's flag is cleared first, so only vm stays marked.
    /// </summary>
    private void OnClickItem(ItemViewModel vm)
    {
        foreach (ItemViewModel itemViewModel in ViewModelList)
        {
            itemViewModel.Selected = false;
        }
        vm.Selected = true;
        // This must be set before SetTotalAmount runs, because that method returns early while it
        // is null and clamps against this row's Amount.
        _selectedItem = vm;
        SelectedAmount = vm.Amount;
        SelectedDesc = vm.Meta.Desc;
        SelectedName = vm.Meta.Name;
        SelectedPrice = vm.Price;
        SelectedSprite = vm.Meta.Icon;
        // SetTotalAmount recomputes the total with whatever SinglePrice holds at that moment, and
        // on a first selection null text parses as 0. SetSinglePrice then recomputes with price 1,
        // so afterwards TotalPrice is 1 for any row with Amount 1 or more.
        SetTotalAmount(1);
        SetSinglePrice(1f);
    }

    protected override void OnStart()
    {
        SellCommand = new DelegateCommand(OnClickSell);
        AddAmountCommand = new DelegateCommand(OnAddAmount);
        ReduceAmountCommand = new DelegateCommand(OnReduceAmount);
        AddPriceCommand = new DelegateCommand(OnAddPrice);
        ReducePriceCommand = new DelegateCommand(OnReducePrice);
    }

    /// <summary>
    /// Empty text counts as 1. Each press subtracts exactly 1, and SetSinglePrice turns any result
    /// at or below 0 into 1. For example, 3.5 becomes 2.5, while 0.5 becomes -0.5 and then 1.
    /// </summary>
    private void OnReducePrice()
    {
        if (string.IsNullOrEmpty(SinglePrice)) SinglePrice = "1";
        var v = Convert.ToSingle(SinglePrice);
        --v;
        SetSinglePrice(v);
    }

    private void OnAddPrice()
    {
        if (string.IsNullOrEmpty(SinglePrice)) SinglePrice = "1";
        var v = Convert.ToSingle(SinglePrice);
        ++v;
        SetSinglePrice(v);
    }

    /// <summary>
    /// Pressing at 1 gives 0, which SetTotalAmount raises back to 1.
    /// </summary>
    private void OnReduceAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount)) TotalAmount = "1";
        var v = Convert.ToInt32(TotalAmount);
        --v;
        SetTotalAmount(v);
    }

    /// <summary>
    /// The texts are parsed the same way UpdateTotalPrice parses them, and the row's Id, the count
    /// and the unit price are sent in that order. Any exception from the parses or the send shows
    /// the same bubble message. Nothing is sent while no row is selected.
    /// </summary>
    private void OnClickSell()
    {
        if (_selectedItem != null)
        {
            Debug.LogFormat("出售 {0}", _selectedItem.Name);
            try
            {
                int amount = Convert.ToInt32(TotalAmount);
                float price = Convert.ToSingle(SinglePrice);
                Debug.LogFormat("寄售单价=" + price.ToString());
                NetworkFactory.SendOperationEvent(OperationEventCode.集市_上架物品,
                    new object[] { _selectedItem.Id, amount, price });
            }
            catch (Exception e)
            {
                视图_冒泡消息.ShowMessage("输入有误");
            }
            
        }
    }

    private void OnAddAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount)) TotalAmount = "1";
        var v = Convert.ToInt32(TotalAmount);
        ++v;
        SetTotalAmount(v);
    }

    /// <summary>
    /// These handle edited input text. An empty box counts as 1, and the parsed value then goes
    /// through the same clamping as the buttons.
    /// </summary>
    public void OnAmountValueChanged(string v)
    {
        Debug.LogFormat("value changed to " + v);
        if (string.IsNullOrEmpty(v)) v = "1";
        var i = Convert.ToInt32(v);
        SetTotalAmount(i);
    }

    public void OnPriceValueChanged(string v)
    {
        Debug.LogFormat("price changed to " + v);
        if (string.IsNullOrEmpty(v)) v = "1";
        var i = Convert.ToSingle(v);
        SetSinglePrice(i);
    }

    /// <summary>
    /// Clamps the count to the range from 1 to the selected row's Amount. With Amount 5, 0 becomes
    /// 1 and 8 becomes 5. The upper check runs second, so a row with Amount 0 ends at 0.
    /// </summary>
    void SetTotalAmount(int v)
    {
        if (_selectedItem == null) return;
        if (v <= 0) v = 1;
        if (v >= _selectedItem.Amount) v = _selectedItem.Amount;
        TotalAmount = v.ToString();
        Debug.LogFormat("this.TotalAmount is {0},{1},{2}", v, _selectedItem.Amount, TotalAmount);
        UpdateTotalPrice();
    }

    /// <summary>
    /// Prices at or below 0 become 1. Positive prices are kept here, and UpdateTotalPrice then cuts
    /// them to two decimals.
    /// </summary>
    void SetSinglePrice(float v)
    {
        if (v <= 0) v = 1;
        // This uses the current culture, as UpdateTotalPrice does when it writes the text back, so
        // the later parses read the same form.
        SinglePrice = v.ToString();
        UpdateTotalPrice();
    }

    ICommand _sellCommand;

    public ICommand SellCommand
    {
        get => _sellCommand;
        set => SetProperty(ref _sellCommand, value);
    }


    ICommand _addAmountCommand;

    public ICommand AddAmountCommand
    {
        get => _addAmountCommand;
        set => SetProperty(ref _addAmountCommand, value);
    }


    ICommand _reduceAmountCommand;

    public ICommand ReduceAmountCommand
    {
        get => _reduceAmountCommand;
        set => SetProperty(ref _reduceAmountCommand, value);
    }


    ICommand _addPriceCommand;

    public ICommand AddPriceCommand
    {
        get => _addPriceCommand;
        set => SetProperty(ref _addPriceCommand, value);
    }


    ICommand _reducePriceCommand;

    public ICommand ReducePriceCommand
    {
        get => _reducePriceCommand;
        set => SetProperty(ref _reducePriceCommand, value);
    }

    /// <summary>
    /// Count and price are stored as text and re-parsed with Convert in every calculation, so once
    /// a row is selected they must hold parseable numbers.
    /// </summary>
    string _totalAmount;

    public string TotalAmount
    {
        get => _totalAmount;
        set => SetProperty(ref _totalAmount, value);
    }

    string _singlePrice;

    public string SinglePrice
    {
        get => _singlePrice;
        set => SetProperty(ref _singlePrice, value);
    }

    float _totalPrice;

    public float TotalPrice
    {
        get => _totalPrice;
        set => SetProperty(ref _totalPrice, value);
    }

    int _selectedAmount;

    public int SelectedAmount
    {
        get => _selectedAmount;
        set => SetProperty(ref _selectedAmount, value);
    }

    int _selectedPrice;

    public int SelectedPrice
    {
        get => _selectedPrice;
        set => SetProperty(ref _selectedPrice, value);
    }

    string _selectedName;

    public string SelectedName
    {
        get => _selectedName;
        set => SetProperty(ref _selectedName, value);
    }

    string _selectedDesc;

    public string SelectedDesc
    {
        get => _selectedDesc;
        set => SetProperty(ref _selectedDesc, value);
    }

    string _selectedSprite;

    public string SelectedSprite
    {
        get => _selectedSprite;
        set => SetProperty(ref _selectedSprite, value);
    }

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// Truncates the unit price toward zero at two decimals by scaling through decimal. For
    /// example, 1.239 becomes 123.9, then 123, then 1.23, and with a count of 3 TotalPrice is 3 ×
    /// 1.23. The shorter text is written back only when it differs, so the box shows the price the
    /// total uses. The int cast throws OverflowException once price × 100 passes int.MaxValue, near
    /// 21474836.47.
    /// </summary>
    void UpdateTotalPrice()
    {
        int amount = Convert.ToInt32(TotalAmount);
        float price = (int)((decimal)Convert.ToSingle(SinglePrice) * 100) / 100.0f;
        if (SinglePrice != price.ToString())
        {
            SinglePrice = price.ToString();
        }
        Debug.LogFormat("amount={0},price={1}", amount, price);
        TotalPrice = amount * price;
    }

    public static void Show(string good_sn)
    {
        Instance.View.Show();
    }

    /// <summary>
    /// Each showing asks the server for the unlisted items. The answer arrives through
    /// On集市_获取未上架物品, which hears it only while the component is enabled.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.集市_获取未上架物品);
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
    /// A bindable row with a label, a click command and a selected flag. SubCategoryViewModel below
    /// has the same members.
    /// </summary>
    public class CategoryViewModel : BindableObject
    {
        public CategoryViewModel(string cName)
        {
            Category = cName;
        }


        public string Category
        {
            get => _category;
            set => SetProperty(ref _category, value);
        }


        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }


        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        private string _category;
        private ICommand _clickCommand;
        private bool _selected;
    }

    public class SubCategoryViewModel : BindableObject
    {
        public SubCategoryViewModel(string cName)
        {
            Category = cName;
        }


        public string Category
        {
            get => _category;
            set => SetProperty(ref _category, value);
        }


        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }


        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        private string _category;
        private ICommand _clickCommand;
        private bool _selected;
    }
}
