/*
 * Drives a trading-market screen: it loads main categories, then sub-categories, then pages of
 * listings from the server, and keeps bindable lists, selection state and a purchase quantity in
 * step with the replies. Control moves by request and reply. OnShowStart asks for main categories,
 * a category click asks for its sub-categories or its item page, a sub-category click asks for
 * item page 1, and the paging methods ask for neighbouring pages. Network replies arrive through
 * the four sub-event handlers registered in OnEnable and removed in OnDisable. The three _selected
 * fields decide which category id paging sends and which listing buy, favourite and quantity
 * changes act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using TapTap.Achievement;
using UnityEngine;

public class 视图_商品列表 : BaseViewModel<视图_商品列表>

{
    /// <summary>
    /// Set once the main-category reply has been handled, so OnShowStart sends 交易_请求主分类 only until
    /// the first reply arrives.
    /// </summary>
    private bool mainCategoryReady = false;

    /// <summary>
    /// Holds the listings of the current page; 交易_商品列表 clears and refills it on each page reply,
    /// and the single-item refresh handler updates or removes entries in place.
    /// </summary>
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// One market listing. Id identifies the listing in server requests, while PropObjectId points
    /// at a concrete item instance and is ObjectId.Empty when there is none to show in detail.
    /// </summary>
    public class ItemViewModel: BindableObject
    {
        public ObjectId Id;
        public PropObject Meta;
        private string _name;
        private string _desc;
        public ObjectId PropObjectId;
        private int _amount;
        private MarketSlotStatus _status;
        private string _timeStr;
        private int _price;
        private bool _fav = false;
        private string _displayPrice;
        private Color _displayPriceColor;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, "Name", false);
        }
        public string Desc
        {
            get => _desc;
            set => SetProperty(ref _desc, value, "Desc", false);
        }
        public int Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value, "Amount", false);
        }
        public MarketSlotStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value, "Status", false);
        }
        public string TimeStr
        {
            get => _timeStr;
            set => SetProperty(ref _timeStr, value, "TimeStr", false);
        }
        public int Price
        {
            get => _price;
            set => SetProperty(ref _price, value, "Price", false);
        }
        public bool Fav
        {
            get => _fav;
            set => SetProperty(ref _fav, value, "Fav", false);
        }

        public string DisplayPrice
        {
            get => _displayPrice;
            set => SetProperty(ref _displayPrice, value, "DisplayPrice", false);
        }
        public Color DisplayPriceColor
        {
            get => _displayPriceColor;
            set => SetProperty(ref _displayPriceColor, value, "DisplayPriceColor", false);
        }
        
        /// <summary>
        /// Name and Sprite come from the PropObject metadata, not from the server. The display
        /// price string and its colour are derived once here by GameUtils.FormatMoney, so a later
        /// change to Price does not refresh DisplayPrice.
        /// </summary>
        public ItemViewModel(ObjectId id, PropObject meta, int amount, int price, ObjectId propObjectId, bool fav,
            MarketSlotStatus status,int remainMinute)
        {
            Id = id;
            Meta = meta;
            Amount = amount;
            PropObjectId = propObjectId;
            Fav = fav;
            Name = meta.DisplayName;
            Sprite = meta.Icon;
            Price = price;
            GameUtils.FormatMoney(Price, out var str, out var color);
            DisplayPrice = str;
            DisplayPriceColor = color;
            Status = status;
            // Up to 60 minutes is shown in minutes. Above that it is shown in whole hours rounded
            // up: 61 gives 61/60f ≈ 1.02, ceiling 2, so "2小时"; 120 gives exactly "2小时"; 121 gives
            // "3小时".
            if (remainMinute <= 60)
            {
                TimeStr = remainMinute + "分钟";
            }
            else
            {
                TimeStr = ((int)Math.Ceiling(remainMinute / 60f)) + "小时";
            }
        }

        private bool _selected;

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value, "Selected", false);
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, "ClickCommand", false);
        }

        private string _sprite;

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, "Sprite", false);
        }
    }

    private bool _showPageInfo;
    public bool ShowPageInfo
    {
        get => _showPageInfo;
        set => SetProperty(ref _showPageInfo, value, "ShowPageInfo");
    }
    

    private bool _showSubCategory;

    public bool ShowSubCategory
    {
        get => _showSubCategory;
        set => SetProperty(ref _showSubCategory, value, "ShowSubCategory");
    }

    private bool _showItem;

    public bool ShowItem
    {
        get => _showItem;
        set => SetProperty(ref _showItem, value, "ShowItem");
    }
    
    private bool _showItemDetail;

    public bool ShowItemDetail
    {
        get => _showItemDetail;
        set => SetProperty(ref _showItemDetail, value, "ShowItemDetail");
    }

    public ObservableList<CategoryViewModel> CategoryList { get; set; } = new ObservableList<CategoryViewModel>();
    /// <summary>
    /// A main category. Its sub-categories are fetched lazily on first click and cached in
    /// SubCategoryList, with SubCategoryReady marking that the cache is filled, even when it is
    /// filled with nothing.
    /// </summary>
    public class CategoryViewModel:BindableObject
    {
        private string _category;

        public short Id;

        public bool SubCategoryReady = false;
        public string Category
        {
            get => _category;
            set => SetProperty(ref _category, value, "Category",false);
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, "ClickCommand",false);
        }

        private bool _selected;
        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value, "Selected",false);
        }

        /// <summary>
        /// Raw contracts rather than view models. OnClickCategory rebuilds the shared
        /// SubCategoryList view models from this cache each time the category is clicked.
        /// </summary>
        public List<TradeCategoryContract> SubCategoryList = new List<TradeCategoryContract>();
        public CategoryViewModel(TradeCategoryContract c)
        {
            Id = c.Id;
            Category = c.Name;
        }
    }
    
    public ObservableList<SubCategoryViewModel> SubCategoryList { get; set; } = new ObservableList<SubCategoryViewModel>();
    public class SubCategoryViewModel:BindableObject
    {
        private string _category;
        
        public short Id;
        public string Category
        {
            get => _category;
            set => SetProperty(ref _category, value, "Category",false);
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, "ClickCommand",false);
        }

        private bool _selected;
        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value, "Selected",false);
        }
        private string _sprite;

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, "Sprite", false);
        }

        public SubCategoryViewModel(TradeCategoryContract contract)
        {
            Id = contract.Id;
            Category = contract.Name;
            Sprite = contract.Icon;
        }
    }

    /// <summary>
    /// The current selections. Paging prefers _selectedSubCategory's id over _selectedCategory's,
    /// and every buy, favourite and quantity action works on _selectedItem.
    /// </summary>
    CategoryViewModel _selectedCategory;
    SubCategoryViewModel _selectedSubCategory;
    ItemViewModel _selectedItem;


    /// <summary>
    /// These subscriptions are paired with the removals in OnDisable, so replies are only handled
    /// while the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.交易_商品列表, 交易_商品列表);
        NetworkFactory.AddSubEventListener(SubEventCode.交易_商品列表_刷新单个商品, On交易_商品列表_刷新单个商品);
        NetworkFactory.AddSubEventListener(SubEventCode.交易_请求主分类, On交易_请求主分类);
        NetworkFactory.AddSubEventListener(SubEventCode.交易_请求二级分类, On交易_请求二级分类);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.交易_商品列表, 交易_商品列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.交易_商品列表_刷新单个商品, On交易_商品列表_刷新单个商品);
        NetworkFactory.RemoveSubEventListener(SubEventCode.交易_请求主分类, On交易_请求主分类);
        NetworkFactory.RemoveSubEventListener(SubEventCode.交易_请求二级分类, On交易_请求二级分类);
    }

    void On交易_请求二级分类(ExitGames.Client.Photon.EventData response)
    {
        // The reply names its parent category by Category text, not by id, so the match below is
        // done on the name. A reply for a category no longer in CategoryList is ignored.
        GameUtils.TryReadDic<string>(response.Parameters, 1, out var category);
        GameUtils.TryReadDic<System.Collections.IList>(response.Parameters, 2, out var list);

        var c = CategoryList.FirstOrDefault(p => p.Category == category);
        if(c == null) return;
        // The cache is cleared before refilling, so a repeated reply replaces the sub-categories
        // instead of appending duplicates.
        c.SubCategoryList.Clear();

        foreach (Dictionary<byte, object> dictionary in list)
        {
            TradeCategoryContract contract = new TradeCategoryContract();
            NetworkDataContract<TradeCategoryContract>.Deserialize(dictionary, contract);
            c.SubCategoryList.Add(contract);
        }
        // Marking the cache ready before calling OnClickCategory again makes that call take the
        // cached branch. It shows the sub-categories, or requests item page 1 when the list is
        // empty, instead of sending another sub-category request.
        c.SubCategoryReady = true;
        OnClickCategory(c);
    }

    void On交易_请求主分类(ExitGames.Client.Photon.EventData response)
    {
        // Rebuilds the whole list on every reply. AddCategory skips contracts whose Name is null
        // or empty.
        CategoryList.Clear();
        GameUtils.TryReadDic<System.Collections.IList>(response.Parameters, 1, out var list);
        foreach (Dictionary<byte, object> dictionary in list)
        {
            TradeCategoryContract contract = new TradeCategoryContract();
            NetworkDataContract<TradeCategoryContract>.Deserialize(dictionary, contract);
            AddCategory(contract);
        }

        // Two local entries, ids 10001 and 10002, are appended after the server's categories. When
        // clicked they follow the same OnClickCategory flow as the server categories.
        var p1 = new TradeCategoryContract
        {
            Id = 10001,
            Name = "公示"
        };
        var p2 = new TradeCategoryContract
        {
            Id = 10002,
            Name = "收藏"
        };
        AddCategory(p1);
        AddCategory(p2);
        mainCategoryReady = true;
    }

    /// <summary>
    /// Updates one listing of the current page. Listings not on the page are ignored.
    /// </summary>
    void On交易_商品列表_刷新单个商品(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic<ObjectId>(response.Parameters, 1, out var id);
        GameUtils.TryReadDic<int>(response.Parameters, 2, out var amount);
        GameUtils.TryReadDic<int>(response.Parameters, 3, out var price);
        GameUtils.TryReadDic<bool>(response.Parameters, 4, out var fav);

        var existVm = ViewModelList.FirstOrDefault(p => p.Id == id);
        if (existVm != null)
        {
            // An amount of zero removes the listing and hides the detail panel. The panel is
            // hidden even if a different listing was selected, and _selectedItem is left as it
            // was.
            if (amount == 0)
            {
                ViewModelList.Remove(existVm);
                ShowItemDetail = false;
            }
            else
            {
                existVm.Amount = amount;
                existVm.Price = price;
                existVm.Fav = fav;
                // Re-running OnClickItem for the selected listing copies the new amount, price and
                // favourite flag into the Selected* properties and resets the quantity to 1. It
                // passes false so the instance detail view is not reopened.
                if (existVm == _selectedItem)
                    OnClickItem(existVm, false);
            }
            
        }
    }
    private int _currentPage;
    public int CurrentPage
    {
        get => _currentPage;
        set => SetProperty(ref _currentPage, value, "CurrentPage");
    }
    private int _totalPage;
    public int TotalPage
    {
        get => _totalPage;
        set => SetProperty(ref _totalPage, value, "TotalPage");
    }

    /// <summary>
    /// Only sends a request. CurrentPage changes when the 交易_商品列表 reply arrives; for example, on
    /// page 3 this asks for page 2 and does nothing on page 1.
    /// </summary>
    public void 上一页()
    {
        if (CurrentPage <= 1)
        {
            return;
        }

        int indexPage = CurrentPage - 1;
        // A selected sub-category wins over its main category. If neither is selected the id stays
        // 0, and an error bubble is shown instead of sending a request.
        short cateId = 0;
        if (_selectedSubCategory != null)
        {
            cateId = _selectedSubCategory.Id;
        }else if (_selectedCategory != null)
        {
            cateId = _selectedCategory.Id;
        }

        if (cateId == 0)
        {
            视图_冒泡消息.ShowMessage("分类出错了");
            return;
        }
        
        NetworkFactory.SendOperationEvent(OperationEventCode.交易_商品列表, cateId, indexPage);
    }

    /// <summary>
    /// Stops at the last page, so with CurrentPage 4 and TotalPage 4 nothing is sent. It also stops
    /// when both are 0 before any page has loaded.
    /// </summary>
    public void 下一页()
    {
        if (CurrentPage >= TotalPage)
        {
            return;
        }
        int indexPage = CurrentPage + 1;
        short cateId = 0;
        if (_selectedSubCategory != null)
        {
            cateId = _selectedSubCategory.Id;
        }else if (_selectedCategory != null)
        {
            cateId = _selectedCategory.Id;
        }

        if (cateId == 0)
        {
            视图_冒泡消息.ShowMessage("分类出错了");
            return;
        }
        
        NetworkFactory.SendOperationEvent(OperationEventCode.交易_商品列表, cateId, indexPage);
    }

    /// <summary>
    /// Handles a page of listings. Parameter 1 is the list, 2 the current page and 3 the total page
    /// count.
    /// </summary>
    private void 交易_商品列表(ExitGames.Client.Photon.EventData response)
    {
        Debug.LogFormat("交易_商品列表");
        // The list is cleared before the page values and entries are read, so a reply always
        // replaces the previous page rather than merging with it.
        ViewModelList.Clear();
        GameUtils.TryReadDic<System.Collections.IList>(response.Parameters, 1, out var list);
        GameUtils.TryReadDic<int>(response.Parameters, 2, out var currentPage);
        GameUtils.TryReadDic<int>(response.Parameters, 3, out var totalPage);
        CurrentPage = currentPage;
        TotalPage = totalPage;
        foreach (Dictionary<byte, object> dictionary in list)
        {
            // Each entry is a byte-keyed dictionary: 1 listing id, 2 prop type id, 3 amount, 4
            // unit price, 5 item instance id, 6 favourite flag, 7 status, 8 remaining minutes.
            GameUtils.TryReadDic<ObjectId>(dictionary, 1, out var id);
            GameUtils.TryReadDic<short>(dictionary, 2, out var propTypeId);
            GameUtils.TryReadDic<int>(dictionary, 3, out var amount);
            GameUtils.TryReadDic<int>(dictionary, 4, out var singlePrice);
            GameUtils.TryReadDic<ObjectId>(dictionary, 5, out var propObjectId);
            GameUtils.TryReadDic<bool>(dictionary, 6, out var fav);
            GameUtils.TryReadDic<MarketSlotStatus>(dictionary, 7, out var status);
            GameUtils.TryReadDic<int>(dictionary, 8, out var remainMinute);

            AddItem(id, propTypeId, amount, singlePrice, propObjectId, fav, status, remainMinute);
        }

        ShowPageInfo = true;
    }

    void AddItem(ObjectId id, short propTypeId, int amount, int singlePrice, ObjectId propObjectId, bool fav,MarketSlotStatus status,int remainMinute)
    {
        // Listings whose prop type id has no PropObject in the meta table are silently skipped, so
        // a page can show fewer entries than the server sent.
        var prop= MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
        if (prop != null)
        {
            var vm = new ItemViewModel(id, prop, amount, singlePrice, propObjectId, fav,status,remainMinute);
            // The lambda captures this vm, so each listing's click selects exactly that entry.
            vm.ClickCommand = new DelegateCommand(() =>
            {
                OnClickItem(vm);
            });
            ViewModelList.Add(vm);
        }
    }

    /// <summary>
    /// Selection is exclusive: every listing is deselected before this one is marked. showDetail is
    /// false only for the refresh path, which updates the panel without opening the instance view.
    /// </summary>
    void OnClickItem(ItemViewModel vm,bool showDetail = true)
    {
        foreach (var item in ViewModelList)
        {
            item.Selected = false;
        }

        vm.Selected = true;
        _selectedItem = vm;
        ShowItemDetail = true;

        SelectedAmount = vm.Amount;
        SelectedDesc = vm.Meta.Desc;
        SelectedName = vm.Meta.DisplayName;
        SelectedPrice = vm.Price;
        SelectedSprite = vm.Meta.Icon;
        Fav = vm.Fav;
        // The instance detail view opens only for listings tied to a concrete item instance
        // (non-empty PropObjectId).
        if (vm.PropObjectId != ObjectId.Empty && showDetail)
        {
            视图_道具实例详情.Show(vm.PropObjectId, vm.Meta,ObjectId.Empty,false);
        }

        // Every selection restarts the purchase quantity at 1 and recomputes TotalPrice from the
        // new SelectedPrice.
        SetTotalAmount(1);
    }
    
    /// <summary>
    /// Reopens the instance detail view for the current listing without changing the selection. It
    /// does nothing when nothing is selected or the listing has no instance id.
    /// </summary>
    public void 点击选中物品()
    {
        if (_selectedItem == null)
        {
            return;
        }
        if (_selectedItem.PropObjectId != ObjectId.Empty)
        {
            视图_道具实例详情.Show(_selectedItem.PropObjectId, _selectedItem.Meta,ObjectId.Empty,false);
        }
    }

    /// <summary>
    /// Commands and the input validator are created here rather than at field initialisation. Both
    /// panels start hidden until a category click decides which one to show.
    /// </summary>
    protected override void OnStart()
    {
        ShowItem = false;
        ShowSubCategory = false;
        BuyCommand = new DelegateCommand(OnClickBuy);
        AddCommand = new DelegateCommand(OnAddAmount);
        ReduceCommand = new DelegateCommand(OnReduceAmount);
        playerNameValidate = (x, y, z) => ValidateName(x, y, z);
    }

    /// <summary>
    /// Returns '\0' in place of '$' and passes every other character through unchanged. It logs
    /// each call.
    /// </summary>
    public char ValidateName(string x, int y, char addedChar)
    {
        Debug.LogFormat("ValidateName x={0},y={1},char={2}", x, y, addedChar);
        if (addedChar == '$')
        {
            return '\0';
        }
        return addedChar;
    }

    /// <summary>
    /// An empty field is treated as 1, so reducing from empty gives 0, which SetTotalAmount raises
    /// back to 1. Non-numeric text makes Convert.ToInt32 throw a FormatException.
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
    /// An empty field is treated as 1, so adding from empty gives 2, before clamping to the
    /// listing's amount.
    /// </summary>
    void OnAddAmount()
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
    /// Handles typed input the same way as the buttons. Empty text becomes 1, and the parsed number
    /// is clamped by SetTotalAmount.
    /// </summary>
    public void OnAmountValueChanged(string v)
    {
        Debug.LogFormat("value changed to " + v);
        if (string.IsNullOrEmpty(v))
        {
            v = "1";
        }
        int amount = Convert.ToInt32(v);
        SetTotalAmount(amount);
    }

    /// <summary>
    /// Clamps the quantity to the range 1 to the selected listing's amount and derives TotalPrice
    /// from it. For example, with amount 5 and price 20, input 7 becomes 5 and TotalPrice 100,
    /// while input 0 becomes 1 and TotalPrice 20. It does nothing until a listing has been
    /// selected.
    /// </summary>
    void SetTotalAmount(int v)
    {
        if (_selectedItem == null)
        {
            return;
        }
        if (v <= 0)
        {
            v = 1;
        }
        Debug.LogFormat("--- {0},{1}",v,_selectedAmount);
        if (v >= _selectedItem.Amount)
        {
            // _selectedAmount holds the same value as _selectedItem.Amount here, because
            // OnClickItem copies it in before any call that reaches this point.
            v = _selectedAmount;
        }

        TotalPrice = v * SelectedPrice;
        TotalAmount = v.ToString();
    }

    private ICommand _buyCommand;
    public ICommand BuyCommand
    {
        get => _buyCommand;
        set => SetProperty(ref _buyCommand, value, "BuyCommand");
    }
    private ICommand _addCommand;
    public ICommand AddCommand
    {
        get => _addCommand;
        set => SetProperty(ref _addCommand, value, "AddCommand");
    }
    private ICommand _reduceCommand;
    public ICommand ReduceCommand
    {
        get => _reduceCommand;
        set => SetProperty(ref _reduceCommand, value, "ReduceCommand");
    }

    private string _totalAmount;
    public string TotalAmount
    {
        get => _totalAmount;
        set => SetProperty(ref _totalAmount, value, "TotalAmount");
    }
    private int _totalPrice;

    public int TotalPrice
    {
        get => _totalPrice;
        set => SetProperty(ref _totalPrice, value, "TotalPrice");
    }

    private int _selectedAmount;
    public int SelectedAmount
    {
        get => _selectedAmount;
        set => SetProperty(ref _selectedAmount, value, "SelectedAmount");
    }
    
    private int _selectedPrice;
    public int SelectedPrice
    {
        get => _selectedPrice;
        set => SetProperty(ref _selectedPrice, value, "SelectedPrice");
    }
    
    private string _selectedName;
    public string SelectedName
    {
        get => _selectedName;
        set => SetProperty(ref _selectedName, value, "SelectedName");
    }
    private string _selectedDesc;
    public string SelectedDesc
    {
        get => _selectedDesc;
        set => SetProperty(ref _selectedDesc, value, "SelectedDesc");
    }

    private string _selectedSprite;
    public string SelectedSprite
    {
        get => _selectedSprite;
        set => SetProperty(ref _selectedSprite, value, "SelectedSprite");
    }

    /// <summary>
    /// Mirrors the selected listing's Fav flag. OnClickItem copies it in on each selection.
    /// </summary>
    private bool _fav = false;
    public bool Fav
    {
        get => _fav;
        set => SetProperty(ref _fav, value, "Fav");
    }
    
    
    /// <summary>
    /// Assigned in OnStart to forward to ValidateName. It is exposed as a bindable property so the
    /// view can use it on its input field.
    /// </summary>
    private System.Func<string, int, char, char> playerNameValidate;
    public System.Func<string, int, char, char> PlayerNameValidate
    {
        get => playerNameValidate;
        set => SetProperty(ref playerNameValidate, value, "PlayerNameValidate");
    }

    /// <summary>
    /// Sends the selected listing id, the quantity parsed from TotalAmount and the unit price. The
    /// list and selection are not changed here; they change only when later server events arrive.
    /// </summary>
    private void OnClickBuy()
    {
        Debug.LogFormat("will buy {0},{1},{2}", SelectedName, TotalAmount, TotalPrice);
        if (_selectedItem != null)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.交易_商品列表_刷新单个商品,
                _selectedItem.Id,
                Convert.ToInt32(TotalAmount),
                SelectedPrice);
        }
        
    }

    /// <summary>
    /// Only sends the request with the listing id. Nothing here changes Fav; in this class only the
    /// single-item refresh handler and OnClickItem write it.
    /// </summary>
    public void 收藏商品()
    {
        if (_selectedItem != null)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.交易_收藏,
                _selectedItem.Id);
        }
    }

    public void 取消收藏()
    {
        if (_selectedItem != null)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.交易_取消收藏, _selectedItem.Id);
        }
    }


    /// <summary>
    /// The click command is attached after the view model is added to the list, and the lambda
    /// captures this instance.
    /// </summary>
    void AddCategory(TradeCategoryContract contract)
    {
        if (string.IsNullOrEmpty(contract.Name))
        {
            return;
        }

        var vm = new CategoryViewModel(contract);
        CategoryList.Add(vm);
        vm.ClickCommand = new DelegateCommand(() =>
        {
            OnClickCategory(vm);
        });
    }

    /// <summary>
    /// Same pattern as AddCategory, but it fills the shared SubCategoryList that OnClickCategory
    /// rebuilds for the category being shown.
    /// </summary>
    void AddSubCategory(TradeCategoryContract contract)
    {
        if (string.IsNullOrEmpty(contract.Name))
        {
            return;
        }

        var vm = new SubCategoryViewModel(contract);
        SubCategoryList.Add(vm);
        vm.ClickCommand = new DelegateCommand(() =>
        {
            OnClickSubCategory(vm);
        });
    }

    void OnClickCategory(CategoryViewModel cvm)
    {
        foreach (var c in CategoryList)
        {
            c.Selected = false;
        }

        // Page info is hidden until the next item-page reply sets it again. The sub-category
        // selection is reset so paging falls back to the main category id.
        ShowPageInfo = false;
        cvm.Selected = true;
        _selectedCategory = cvm;
        _selectedSubCategory = null;

        if (!cvm.SubCategoryReady)
        {
            // The first click only sends a request. The reply handler caches the sub-categories
            // and calls this method again, which then takes the else branch.
            NetworkFactory.SendOperationEvent(OperationEventCode.交易_请求二级分类, _selectedCategory.Category);
        }
        else
        {
            SubCategoryList.Clear();
            foreach (var contract in cvm.SubCategoryList)
            {
                AddSubCategory(contract);
            }

            // A category with sub-categories shows them for picking. One without sub-categories
            // requests item page 1 directly by its own id and shows the item panel.
            if (SubCategoryList.Count > 0)
            {
                ShowSubCategory = true;
                ShowItem = false;
                ShowItemDetail = false;
            }
            else
            {
                NetworkFactory.SendOperationEvent(OperationEventCode.交易_商品列表,
                    _selectedCategory.Id, 1);
                ShowSubCategory = false;
                ShowItem = true;
                ShowItemDetail = false;
            }
        }

    }

    void OnClickSubCategory(SubCategoryViewModel svm)
    {
        Debug.LogFormat("你点击了 {0},{1}",svm.Category,svm.Id);
        foreach (var c in SubCategoryList)
        {
            c.Selected = false;
        }
        ShowPageInfo = false;
        svm.Selected = true;
        _selectedSubCategory = svm;
        ShowSubCategory = false;
        ShowItem = true;
        ShowItemDetail = false;
        // The old page is cleared at once, so items from the previous category are not visible
        // while page 1 for this sub-category is being fetched.
        ViewModelList.Clear();
        NetworkFactory.SendOperationEvent(OperationEventCode.交易_商品列表,svm.Id,1);
    }

    /// <summary>
    /// Main categories are requested only until the first reply has set mainCategoryReady. Later
    /// shows reuse the existing CategoryList.
    /// </summary>
    protected override void OnShowStart()
    {
        if (!mainCategoryReady)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.交易_请求主分类);
        }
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
}
