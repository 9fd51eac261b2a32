/*
 * A Unity view model for putting one of the player's own bazaar goods back on sale, or taking it
 * back. Show records which good to focus on, and OnShowStart asks the server for the stall list.
 * The list reply rebuilds ViewModelList and selects an entry, which fills the bound detail fields.
 * The amount and price buttons and text inputs go through SetTotalAmount and SetSinglePrice, and
 * both recompute TotalPrice. Sell and Receive send the selected good's serial number to the
 * server.
 */
using Common;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using MoreMountains.Feedbacks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// The bound properties raise change notifications through SetProperty, so the UI updates whenever
/// a command or input handler writes them.
/// </summary>
public class 视图_集市_重新上架 : BaseViewModel<视图_集市_重新上架>
{
    /// <summary>
    /// Holds the item that SetTotalAmount clamps against and that Sell and Receive act on; while it
    /// is null, those actions do nothing.
    /// </summary>
    private ItemViewModel _selectedItem;

    /// <summary>
    /// Serial number of the good to focus on when the list arrives; it is set by Show and matched
    /// by the list handler.
    /// </summary>
    public string SelectedGoodSn;
    
    private ICommand _sellCommand;
    public ICommand SellCommand { get { return _sellCommand; } set { SetProperty(ref _sellCommand, value); } }
    
    private ICommand _receiveCommand;
    public ICommand ReceiveCommand { get { return _receiveCommand; } set { SetProperty(ref _receiveCommand, value); } }

    private ICommand _addAmountCommand;
    public ICommand AddAmountCommand { get { return _addAmountCommand; } set { SetProperty(ref _addAmountCommand, value); } }

    private ICommand _reduceAmountCommand;
    public ICommand ReduceAmountCommand { get { return _reduceAmountCommand; } set { SetProperty(ref _reduceAmountCommand, value); } }

    private ICommand _addPriceCommand;
    public ICommand AddPriceCommand { get { return _addPriceCommand; } set { SetProperty(ref _addPriceCommand, value); } }

    private ICommand _reducePriceCommand;
    public ICommand ReducePriceCommand { get { return _reducePriceCommand; } set { SetProperty(ref _reducePriceCommand, value); } }

    /// <summary>
    /// Amount and unit price are kept as strings so they can feed text fields; the handlers below
    /// parse them back with Convert.
    /// </summary>
    private string _totalAmount;
    public string TotalAmount { get { return _totalAmount; } set { SetProperty(ref _totalAmount, value); } }
    private string _singlePrice;
    public string SinglePrice { get { return _singlePrice; } set { SetProperty(ref _singlePrice, value); } }
    private float _totalPrice;
    public float TotalPrice { get { return _totalPrice; } set { SetProperty(ref _totalPrice, value); } }

    private int _selectedAmount;
    public int SelectedAmount { get { return _selectedAmount; } set { SetProperty(ref _selectedAmount, value); } }

    private float _selectedPrice;
    public float SelectedPrice { get { return _selectedPrice; } set { SetProperty(ref _selectedPrice, value); } }

    private string _selectedName;
    public string SelectedName { get { return _selectedName; } set { SetProperty(ref _selectedName, value); } }

    private string _selectedDesc;
    public string SelectedDesc { get { return _selectedDesc; } set { SetProperty(ref _selectedDesc, value); } }

    private string _selectedSprite;
    public string SelectedSprite { get { return _selectedSprite; } set { SetProperty(ref _selectedSprite, value); } }

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// The listener is registered only while the component is enabled, and removed with the same
    /// delegate so it is not left attached when disabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.BAZAAR_LIST_EVENT_CODE, On集市_列出摊位);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.BAZAAR_LIST_EVENT_CODE, On集市_列出摊位);
    }

    /// <summary>
    /// Handles the server's stall list: it clears the list, adds one row per entry, then reselects
    /// the focused good, falling back to the first row. With an empty list, no selection call is
    /// made.
    /// </summary>
    private void On集市_列出摊位(ExitGames.Client.Photon.EventData response)
    {
        IList list;
        GameUtils.TryReadDic(response.Parameters, (byte)BazaarResponseDTParam.TABLE, out list);

        ViewModelList.Clear();

        foreach (Dictionary<byte, object> item in list)
        {
            string good_sn ;
            GameUtils.TryReadDic(item, (byte)SellStatusSubDTParam.GOOD_SN_KEY, out good_sn);
            short prop_type_id ;
            GameUtils.TryReadDic(item, (byte)SellStatusSubDTParam.GOOD_TYPE_ID_KEY, out prop_type_id);
            int amount ;
            GameUtils.TryReadDic(item, (byte)SellStatusSubDTParam.INT_MD_KEY, out amount);
            float price ;                          
            GameUtils.TryReadDic(item, (byte)SellStatusSubDTParam.FLOAT_MD_KEY, out price);                    
            byte type;
            GameUtils.TryReadDic(item, (byte)SellStatusSubDTParam.GOOD_TYPE_KEY, out type);
            BazaarStatusTypeCode status;
            GameUtils.TryReadDic(item, (byte)SellStatusSubDTParam.GOOD_STATUS_KEY, out status);
            // AddItem drops entries whose type id has no metadata row, so ViewModelList can be
            // shorter than the server list.
            AddItem(good_sn, prop_type_id, amount,price);
        }
        var selected_item = ViewModelList.FirstOrDefault(p => p.GoodSn == SelectedGoodSn)?? ViewModelList.FirstOrDefault();
        if (selected_item != null)
        {
            OnClickItem(selected_item);
        }
    }

    /// <summary>
    /// Looks up the prop metadata by type id and gives each row a click command that selects that
    /// row.
    /// </summary>
    private void AddItem(string goodSn,short propTypeId, int amount,float price)
    {
        PropObject meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
        if (meta != null)
        {
            var vm = new ItemViewModel(goodSn, meta, amount,price);
            vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));
            ViewModelList.Add(vm);
        }
    }
    /// <summary>
    /// Marks only this row as selected and copies its data into the detail fields.
    /// </summary>
    private void OnClickItem(ItemViewModel vm)
    {
        foreach (var m_vm in ViewModelList)
        {
            m_vm.Selected = false;
        }
        vm.Selected = true;
        // The field must be set before SetTotalAmount, which returns early while no item is
        // selected.
        _selectedItem = vm;
        SelectedAmount = vm.Amount;
        SelectedDesc = vm.Meta.Desc;
        SelectedName = vm.Meta.Name;
        SelectedPrice = vm.Price;
        SelectedSprite = vm.Meta.Icon;
        // Starts with the whole stock and the current listed price, and each call recomputes the
        // total.
        SetTotalAmount(vm.Amount);
        SetSinglePrice(vm.Price);
    }

    /// <summary>
    /// Creates the command objects once and empties any stale rows.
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

    private void OnClickReceive()
    {
        if (_selectedItem != null)
        {
            UnityEngine.Debug.LogFormat("取回 {0}", _selectedItem.GoodSn);
            NetworkFactory.SendOperationEvent(OperationEventCode.BAZAAR_OFF_SELL_OPERATION_CODE, _selectedItem.GoodSn);
        }
    }

    /// <summary>
    /// An empty field counts as 1 before the step. SetSinglePrice turns any result of 0 or below
    /// into 1, so 1 minus 1 stays at 1.
    /// </summary>
    private void OnReducePrice()
    {
        if (string.IsNullOrEmpty(SinglePrice))
        {
            SinglePrice = "1";
        }

        var t = Convert.ToSingle(SinglePrice);
        t--;
        SetSinglePrice(t);
    }

    private void OnAddPrice()
    {
        if (string.IsNullOrEmpty(SinglePrice))
        {
            SinglePrice = "1";
        }

        var t = Convert.ToSingle(SinglePrice);
        t++;
        SetSinglePrice(t);
    }

    /// <summary>
    /// Empty counts as 1, and SetTotalAmount keeps the result at 1 or more.
    /// </summary>
    private void OnReduceAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }

        var t = Convert.ToInt32(TotalAmount);
        t--;
        SetTotalAmount(t);
    }

    /// <summary>
    /// Logs the price and sends the sell request for the selected good, parsing the amount back
    /// from the TotalAmount text.
    /// </summary>
    private void OnClickSell()
    {
        if (_selectedItem != null)
        {
            UnityEngine.Debug.LogFormat("resell price is "+TotalPrice);
            // Sends the total for the chosen amount, not the unit price, then the amount.
            NetworkFactory.SendOperationEvent(OperationEventCode.BAZAAR_SELL_OPERATION_CODE, _selectedItem.GoodSn, TotalPrice, Convert.ToInt32(TotalAmount));
        }
    }

    /// <summary>
    /// Adding past the stock is capped by SetTotalAmount. For example, stock 5 and field "5" give
    /// 6, which becomes 5.
    /// </summary>
    private void OnAddAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }

        var t = Convert.ToInt32(TotalAmount);
        t++;
        SetTotalAmount(t);
    }

    /// <summary>
    /// Handles typed amount text. Empty becomes "1", and text that is not an integer makes
    /// Convert.ToInt32 throw.
    /// </summary>
    public void OnAmountValueChanged(string v)
    {
        UnityEngine.Debug.LogFormat("value changed to "+v);
        if (string.IsNullOrEmpty(v))
        {
            v = "1";
        }
        var t = Convert.ToInt32(v);
        SetTotalAmount(t);
    }
    /// <summary>
    /// Handles typed price text in the same way. Empty becomes "1", and non-numeric text makes
    /// Convert.ToSingle throw.
    /// </summary>
    public void OnPriceValueChanged(string v)
    {
        UnityEngine.Debug.LogFormat("price changed to " + v);
        if (string.IsNullOrEmpty(v))
        {
            v = "1";
        }
        var t = Convert.ToSingle(v);
        SetSinglePrice(t);
    }

    /// <summary>
    /// Clamps the amount to the range from 1 to the selected item's stock. The upper check runs
    /// last, so a stock of 0 gives 0. For example, with stock 5, 0 becomes 1 and 8 becomes 5.
    /// </summary>
    private void SetTotalAmount(int v)
    {
        if (_selectedItem == null)
        {
            return;
        }
        if (v <= 0)
        {
            v = 1;
        }

        if (v >= _selectedItem.Amount)
        {
            v = _selectedItem.Amount;
        }

        TotalAmount = v.ToString();
        UpdateTotalPrice();
    }

    /// <summary>
    /// Any price of 0 or below becomes 1. This method does not need a selected item.
    /// </summary>
    private void SetSinglePrice(float v)
    {
       
        if (v <= 0)
        {
            v = 1;
        }

        SinglePrice = v.ToString();
        UpdateTotalPrice();
    }

    /// <summary>
    /// Cuts the unit price to two decimals through decimal, without rounding. For example, 3.456
    /// becomes 345.6, then 345, then 3.45. It writes the cut value back to SinglePrice and sets
    /// TotalPrice to amount times price, so 3 × 3.45 gives about 10.35. A null TotalAmount converts
    /// to 0.
    /// </summary>
    private void UpdateTotalPrice()
    {
        int amount = Convert.ToInt32(TotalAmount);
        float price =  (int)((decimal)Convert.ToSingle(SinglePrice)*100) / 100.0f;
        // This comparison writes only when the text differs, which avoids a change notification
        // when nothing changed.
        if (SinglePrice != price.ToString())
        {
            SinglePrice = price.ToString();
        }
        UnityEngine.Debug.LogFormat("amount={0},price={1}", amount, price);
        TotalPrice = amount * price;
    }

    /// <summary>
    /// Works through the shared Instance. The focus is set here, and the list reply that uses it is
    /// handled by On集市_列出摊位.
    /// </summary>
    public static void Show(string good_sn)
    {
        Instance.View.Show(false);
        Instance.SelectedGoodSn = good_sn;
    }

    /// <summary>
    /// Each show requests a fresh list. The reply comes back as the bazaar list sub-event handled
    /// above.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.BAZAAR_LIST_OPERATION_CODE);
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
    /// A row for one listed good. It keeps the server serial number and the metadata, and copies
    /// the name and icon from the metadata at construction.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public string GoodSn;
        public PropObject Meta;
        private string _name;
        public string Name { get { return _name; } set { SetProperty(ref _name, value, "Name", false); } }
        private string _desc;
        public string Desc { get { return _desc; } set { SetProperty(ref _desc, value, "Desc", false); } }
        private int _amount;
        public int Amount { get { return _amount; } set { SetProperty(ref _amount, value, "Amount", false); } }
        private float _price;
        public float Price { get { return _price; } set { SetProperty(ref _price, value, "Price", false); } }

        private bool _selected;
        public bool Selected { get { return _selected; } set { SetProperty(ref _selected, value, "Selected", false); } }
        private ICommand _clickCommand;
        public ICommand ClickCommand { get { return _clickCommand; } set { SetProperty(ref _clickCommand, value, "ClickCommand", false); } }
        private string _sprite;
        public string Sprite { get { return _sprite; } set { SetProperty(ref _sprite, value, "Sprite", false); } }

        public ItemViewModel(string  goodSn, PropObject meta, int amount,float price)
        {
            GoodSn = goodSn;
            Meta = meta;
            Amount = amount;
            Name = meta.Name;
            Sprite = meta.Icon;
            Price = price;
        }
    }

    /// <summary>
    /// A bindable label with a click command and a selection flag.
    /// </summary>
    public class CategoryViewModel : BindableObject
    {
        private string _category;
        public string Category { get { return _category; } set { SetProperty(ref _category, value, "Category", false); } }

        public CategoryViewModel(string cName)
        {
            Category = cName;
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand { get { return _clickCommand; } set { SetProperty(ref _clickCommand, value, "ClickCommand", false); } }
        private bool _selected;
        public bool Selected { get { return _selected; } set { SetProperty(ref _selected, value, "Selected", false); } }
    }

    /// <summary>
    /// The same shape as CategoryViewModel: a label, a click command and a selection flag.
    /// </summary>
    public class SubCategoryViewModel : BindableObject
    {
        private string _category;
        public string Category { get { return _category; } set { SetProperty(ref _category, value, "Category", false); } }

        public SubCategoryViewModel(string cName)
        {
            Category = cName;
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand { get { return _clickCommand; } set { SetProperty(ref _clickCommand, value, "ClickCommand", false); } }
        private bool _selected;
        public bool Selected { get { return _selected; } set { SetProperty(ref _selected, value, "Selected", false); } }
    }
}
