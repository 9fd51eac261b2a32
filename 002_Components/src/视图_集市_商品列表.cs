/*
 * Drives a two-level item browser and purchase panel from the PropObject metadata table and
 * network events. OnStart fills top-level categories from entries with MarketSupport set; clicking
 * one either lists its Category2 subcategories or asks the server for listings, and clicking a
 * subcategory asks with both names. The list response handler rebuilds ViewModelList, clicking a
 * row copies its data into the Selected* detail properties, and the quantity commands keep
 * TotalAmount and TotalPrice within the row's stock. Buying sends the selected Sn and quantity;
 * _selectedItem must be set before any quantity or buy step does anything.
 */
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using ExitGames.Client.Photon;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Holds three observable lists and the ShowSubCategory, ShowItem and ShowItemDetail flags that
/// switch panels, plus the current category, subcategory and item selections shared by the click
/// handlers.
/// </summary>
public class 视图_集市_商品列表 : BaseViewModel<视图_集市_商品列表>
{
    /// <summary>
    /// One listed row: Sn identifies the listing in purchase requests and responses, and Meta
    /// supplies the detail text and icon shown when the row is clicked.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public string Sn;
        public PropObject Meta;

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value, "Name", false);
            }
        }
        private string _desc;
        public string Desc
        {
            get
            {
                return _desc;
            }
            set
            {
                SetProperty(ref _desc, value, "Desc", false);
            }
        }
        private int _amount;
        public int Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                SetProperty(ref _amount, value, "Amount", false);
            }
        }
        private float _price;
        public float Price
        {
            get
            {
                return _price;
            }
            set
            {
                SetProperty(ref _price, value, "Price", false);
            }
        }
        private bool _selected;
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                SetProperty(ref _selected, value, "Selected", false);
            }
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get
            {
                return _clickCommand;
            }
            set
            {
                SetProperty(ref _clickCommand, value, "ClickCommand", false);
            }
        }

        private string _sprite;
        public string Sprite
        {
            get
            {
                return _sprite;
            }
            set
            {
                SetProperty(ref _sprite, value, "Sprite", false);
            }
        }

        /// <summary>
        /// meta must be non-null because Name and Sprite are read from it; AddItem only constructs
        /// a row after a successful metadata lookup. Desc is not filled here, since OnClickItem
        /// reads Meta.Desc directly.
        /// </summary>
        public ItemViewModel(string sn, PropObject meta, int amount, float price)
        {
            Sn = sn;
            Meta = meta;
            Amount = amount;
            Name = meta.Name;
            Sprite = meta.Icon;
            Price = price;
        }
    }

    /// <summary>
    /// Top-level category button; AddCategory assigns ClickCommand after construction, so the
    /// command closure can capture this instance.
    /// </summary>
    public class CategoryViewModel : BindableObject
    {
        private string _category;
        public string Category
        {
            get
            {
                return _category;
            }
            set
            {
                SetProperty(ref _category, value, "Category", false);
            }
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get
            {
                return _clickCommand;
            }
            set
            {
                SetProperty(ref _clickCommand, value, "ClickCommand", false);
            }
        }

        private bool _selected;
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                SetProperty(ref _selected, value, "Selected", false);
            }
        }

        public CategoryViewModel(string cName)
        {
            Category = cName;
        }
    }

    /// <summary>
    /// Second-level button; Sprite comes from the first metadata entry seen with this Category2,
    /// because later duplicates are dropped by AddSubCategory.
    /// </summary>
    public class SubCategoryViewModel : BindableObject
    {
        private string _category;
        public string Category
        {
            get
            {
                return _category;
            }
            set
            {
                SetProperty(ref _category, value, "Category", false);
            }
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get
            {
                return _clickCommand;
            }
            set
            {
                SetProperty(ref _clickCommand, value, "ClickCommand", false);
            }
        }

        private bool _selected;
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                SetProperty(ref _selected, value, "Selected", false);
            }
        }

        private string _sprite;
        public string Sprite
        {
            get
            {
                return _sprite;
            }
            set
            {
                SetProperty(ref _sprite, value, "Sprite", false);
            }
        }

        public SubCategoryViewModel(string cName, string icon)
        {
            Category = cName;
            Sprite = icon;
        }
    }

    /// <summary>
    /// _selectedCategory feeds every list request and the static ClickCategory; _selectedItem gates
    /// SetTotalAmount and OnClickBuy.
    /// </summary>
    private CategoryViewModel _selectedCategory;
    private SubCategoryViewModel _selectedSubCategory;
    private ItemViewModel _selectedItem;

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<CategoryViewModel> CategoryList { get; set; } = new ObservableList<CategoryViewModel>();
    public ObservableList<SubCategoryViewModel> SubCategoryList { get; set; } = new ObservableList<SubCategoryViewModel>();

    /// <summary>
    /// The category handlers set these together, so the subcategory panel and the item panel are
    /// not both shown; the detail panel turns on only in OnClickItem.
    /// </summary>
    private bool _showSubCategory;
    public bool ShowSubCategory
    {
        get
        {
            return _showSubCategory;
        }
        set
        {
            SetProperty(ref _showSubCategory, value, "ShowSubCategory");
        }
    }

    private bool _showItem;
    public bool ShowItem
    {
        get
        {
            return _showItem;
        }
        set
        {
            SetProperty(ref _showItem, value, "ShowItem");
        }
    }

    private bool _showItemDetail;
    public bool ShowItemDetail
    {
        get
        {
            return _showItemDetail;
        }
        set
        {
            SetProperty(ref _showItemDetail, value, "ShowItemDetail");
        }
    }

    /// <summary>
    /// Subscribing here and removing the same method group in OnDisable keeps list responses
    /// flowing only while this component is enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.集市_商品列表, On集市_商品列表);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.集市_商品列表, On集市_商品列表);
    }

    /// <summary>
    /// Reads the listing Sn from key 1 and its remaining stock from key 2. A stock of 0 drops the
    /// row and closes the detail panel; otherwise the row's Amount is updated and the row is
    /// reselected. Example: a row with 5 gets amount 3, so Amount and SelectedAmount become 3 and
    /// the quantity resets to 1. No matching Sn does nothing.
    /// </summary>
    private void 交易_购买物品(EventData response)
    {
        string sn;
        GameUtils.TryReadDic<string>(response.Parameters, 1, out sn);
        int amount;
        GameUtils.TryReadDic<int>(response.Parameters, 2, out amount);

        //找到该商品，购买后还剩下多少
        var vm = ViewModelList.FirstOrDefault(p =>
        {
            return p.Sn == sn;
        });
        if (vm != null)
        {
            if (amount == 0) //物品数量剩为0，直接移除
            {
                ViewModelList.Remove(vm);
                ShowItemDetail = false;
                return;
            }
            vm.Amount = amount;
            OnClickItem(vm);
        }
    }

    /// <summary>
    /// Replaces the whole item list with the response's key-1 list; each element must be a
    /// Dictionary&lt;byte, object&gt;, or the foreach cast throws InvalidCastException. Entry keys
    /// are 1 Sn, 2 type id, 3 stock, 4 unit price, 5 quality and 6 status.
    /// </summary>
    private void On集市_商品列表(EventData response)
    {
        Debug.LogFormat("交易_商品列表");
        ViewModelList.Clear();
        IList list;
        GameUtils.TryReadDic<IList>(response.Parameters, 1, out list);
        foreach (Dictionary<byte, object> d in list)
        {
            string sn;
            GameUtils.TryReadDic<string>(d, 1, out sn);
            short propTypeId;
            GameUtils.TryReadDic<short>(d, 2, out propTypeId);
            int amount;
            GameUtils.TryReadDic<int>(d, 3, out amount);

            float price;
            GameUtils.TryReadDic<float>(d, 4, out price);

            byte quality;
            GameUtils.TryReadDic<byte>(d, 5, out quality);

            BazaarStatusTypeCode status;
            GameUtils.TryReadDic<BazaarStatusTypeCode>(d, 6, out status);

            // Entries whose type id has no metadata are skipped inside AddItem.
            AddItem(sn, propTypeId, amount, price);
        }
    }

    /// <summary>
    /// Looks up metadata by Id with a linear scan of the table; the click command's closure
    /// captures the new row, so each button selects its own row.
    /// </summary>
    private void AddItem(string sn, short propTypeId, int amount, float singlePrice)
    {
        var propObject = MetaTable<PropObject>.ItemList.FirstOrDefault(p =>
        {
            return p.Id == propTypeId;
        });

        if (propObject != null)
        {
            var vm = new ItemViewModel(sn, propObject, amount, singlePrice);
            vm.ClickCommand = new DelegateCommand(()=>
            {
                OnClickItem(vm);
            },null);
            ViewModelList.Add(vm);
        }
    }

    /// <summary>
    /// Clears Selected on every row, so only the clicked row stays highlighted. _selectedItem and
    /// SelectedPrice must be set before SetTotalAmount, which returns early without a selection and
    /// prices the quantity from SelectedPrice; the quantity always restarts at 1.
    /// </summary>
    private void OnClickItem(ItemViewModel vm)
    {
        foreach (var i in ViewModelList)
        {
            i.Selected = false;
        }
        vm.Selected = true;
        _selectedItem = vm;
        ShowItemDetail = true;

        SelectedAmount = vm.Amount;
        SelectedDesc = vm.Meta.Desc;
        SelectedName = vm.Meta.Name;
        SelectedPrice = vm.Price;
        SelectedSprite = vm.Meta.Icon;
        SetTotalAmount(1);
    }
    /// <summary>
    /// Kept as a string for the quantity input text; the quantity handlers parse it back with
    /// Convert.ToInt32.
    /// </summary>
    private string _totalAmount;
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

    private float _totalPrice;
    public float TotalPrice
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

    /// <summary>
    /// Stock of the selected row, used by SetTotalAmount as the upper limit for the quantity.
    /// </summary>
    private int _selectedAmount;
    public int SelectedAmount
    {
        get
        {
            return _selectedAmount;
        }
        set
        {
            SetProperty(ref _selectedAmount, value, "SelectedAmount");
        }
    }

    private float _selectedPrice;
    public float SelectedPrice
    {
        get
        {
            return _selectedPrice;
        }
        set
        {
            SetProperty(ref _selectedPrice, value, "SelectedPrice");
        }
    }

    private string _selectedName;
    public string SelectedName
    {
        get
        {
            return _selectedName;
        }
        set
        {
            SetProperty(ref _selectedName, value, "SelectedName");
        }
    }

    private string _selectedDesc;
    public string SelectedDesc
    {
        get
        {
            return _selectedDesc;
        }
        set
        {
            SetProperty(ref _selectedDesc, value, "SelectedDesc");
        }
    }

    private string _selectedSprite;
    public string SelectedSprite
    {
        get
        {
            return _selectedSprite;
        }
        set
        {
            SetProperty(ref _selectedSprite, value, "SelectedSprite");
        }
    }

    private ICommand _buyCommand;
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
    private ICommand _addCommand;
    public ICommand AddCommand
    {
        get
        {
            return _addCommand;
        }
        set
        {
            SetProperty(ref _addCommand, value, "AddCommand");
        }
    }
    private ICommand _reduceCommand;
    public ICommand ReduceCommand
    {
        get
        {
            return _reduceCommand;
        }
        set
        {
            SetProperty(ref _reduceCommand, value, "ReduceCommand");
        }
    }

    //输入字符校验规则
    private Func<string, int, char, char> playerNameValidate;

    /// <summary>
    /// Matches the shape of a Unity InputField character validator: text, insert index and new
    /// character in, accepted character out, where '\0' rejects the character.
    /// </summary>
    public Func<string, int, char, char> PlayerNameValidate
    {
        get
        {
            return playerNameValidate;
        }
        set
        {
            SetProperty(ref playerNameValidate, value, "PlayerNameValidate");
        }
    }

    /// <summary>
    /// Walks the metadata table in order and adds the Category1 of each MarketSupport entry;
    /// AddCategory drops empty and repeated names. Both lower panels start hidden until a category
    /// is clicked.
    /// </summary>
    protected override void OnStart()
    {
        CategoryList.Clear();
        var group = MetaTable<PropObject>.ItemList.Where(p =>
        {
            return p.MarketSupport == true;
        });
        foreach (var propObject in group)
        {
            AddCategory(propObject.Category1);
        }
        ShowItem = false;
        ShowSubCategory = false;


        BuyCommand = new DelegateCommand(OnClickBuy,null);
        AddCommand = new DelegateCommand(OnAddAmount, null);
        ReduceCommand = new DelegateCommand(OnReduceAmount, null);

        playerNameValidate = (x,y,z)=> {
            return ValidateName(x, y, z);
        };
    }
    /// <summary>
    /// Rejects only '$' by returning '\0'; every other character passes unchanged. Each call is
    /// logged.
    /// </summary>
    public char ValidateName(string x, int y, char addedChar)
    {
        Debug.LogFormat("ValidateName x={0},y={1},char={2}", x,y,addedChar);
        if (addedChar == '$')
            return '\0';
        return addedChar;
    }
    /// <summary>
    /// Empty text counts as 1, then the value drops by one and SetTotalAmount clamps it, so "1"
    /// becomes 0 and is raised back to 1. Non-numeric text makes Convert.ToInt32 throw
    /// FormatException.
    /// </summary>
    private void OnReduceAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount ="1";
        }
        int t = Convert.ToInt32(TotalAmount);
        t--;
        SetTotalAmount(t);
    }
    /// <summary>
    /// Same parsing as OnReduceAmount; with stock 5, "3" becomes 4, and "5" stays 5 after clamping.
    /// </summary>
    private void OnAddAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }
        int t = Convert.ToInt32(TotalAmount);
        t++;
        SetTotalAmount(t);
    }

    /// <summary>
    /// Entry point for edits in the quantity field; empty input counts as 1 before clamping.
    /// </summary>
    public void OnAmountValueChanged(string v)
    {
        Debug.LogFormat("value changed to "+ v);
        if (string.IsNullOrEmpty(v))
        {
            v = "1";
        }
        int t = Convert.ToInt32(v);
        SetTotalAmount(t);
    }

    /// <summary>
    /// Clamps v to the range 1 to the selected stock and then prices it. Example: stock 5 at 2.5
    /// each, v = 7 gives 5 and TotalPrice 12.5, and v = 0 gives 1 and 2.5. A row with stock 0 ends
    /// at 0, because the upper check runs after the lower one.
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
        Debug.LogFormat("--- {0},{1}", v, _selectedAmount);
        if (v >= _selectedItem.Amount)
        {
            v = _selectedAmount;
        }
        TotalPrice = v * SelectedPrice;

        TotalAmount = v.ToString();
    }

    /// <summary>
    /// Sends the selected Sn followed by the parsed quantity in that order; without a selected row
    /// nothing is sent.
    /// </summary>
    private void OnClickBuy()
    {
        Debug.LogFormat("will buy {0},{1},{2}", SelectedName, TotalAmount, TotalPrice);
        if (_selectedItem != null)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.集市_购买物品, new object[] { _selectedItem.Sn, Convert.ToInt32(TotalAmount) });
        }
    }

    /// <summary>
    /// Skips empty names and names already listed, found by a linear search; the command is
    /// attached after the add so the closure captures this button.
    /// </summary>
    private void AddCategory(string cName)
    {
        if (string.IsNullOrEmpty(cName))
            return;

        var exist = CategoryList.FirstOrDefault(p =>
        {
            return p.Category == cName;
        }) != null;
        if (exist)
            return;

        var cvm = new CategoryViewModel(cName);
        CategoryList.Add(cvm);
        cvm.ClickCommand = new DelegateCommand(()=>
        {
            OnClickCategory(cvm);
        },null);
    }

    /// <summary>
    /// Same rules as AddCategory, applied to SubCategoryList; the first icon given for a name is
    /// the one kept.
    /// </summary>
    private void AddSubCategory(string cName,string icon)
    {
        if (string.IsNullOrEmpty(cName))
            return;

        var exist = SubCategoryList.FirstOrDefault(p =>
        {
            return p.Category == cName;
        }) != null;
        if (exist)
            return;

        var cvm = new SubCategoryViewModel(cName,icon);
        SubCategoryList.Add(cvm);
        cvm.ClickCommand = new DelegateCommand(() =>
        {
            OnClickSubCategory(cvm);
        }, null);
    }

    /// <summary>
    /// Re-runs the click logic for the current category through the static Instance. It rebuilds
    /// the subcategories or requests the list again, and does nothing when there is no instance or
    /// no selection yet.
    /// </summary>
    public static void ClickCategory()
    {
        if (Instance != null)
        {
            if (Instance._selectedCategory != null)
            {
                Instance.OnClickCategory(Instance._selectedCategory);
            }
        }
    }

    /// <summary>
    /// Highlights only the clicked category, then rebuilds the subcategories from every metadata
    /// entry whose Category1 matches. If any exist, only the subcategory panel shows. Otherwise a
    /// list request goes out with the category name alone, and the item panel waits for the
    /// response handler to fill it.
    /// </summary>
    private void OnClickCategory(CategoryViewModel cvm)
    {
        foreach (var i in CategoryList)
        {
            i.Selected = false;
        }
        cvm.Selected = true;
        _selectedCategory = cvm;
        //3级类目
        SubCategoryList.Clear();

        var group = MetaTable<PropObject>.ItemList.Where(p =>
        {
            return p.Category1 == cvm.Category;
        }).ToList();
        foreach (var propObject in group)
        {
            if (!string.IsNullOrEmpty(propObject.Category2))
            {
                AddSubCategory(propObject.Category2,propObject.Icon);
            }
        }

        if (SubCategoryList.Count > 0)
        {
            ShowSubCategory = true;
            ShowItem = false;
            ShowItemDetail = false;
        }
        else
        {
            //没有3级类目，请求列表
            NetworkFactory.SendOperationEvent(OperationEventCode.集市_商品列表, new object[] { _selectedCategory.Category });
            ShowSubCategory = false;
            ShowItem = true;
            ShowItemDetail = false;
        }
        
    }

    /// <summary>
    /// Reached only from subcategory buttons, which exist only after a category click, so
    /// _selectedCategory is set here. The old rows are cleared at once, and the request carries the
    /// category and then the subcategory name.
    /// </summary>
    private void OnClickSubCategory(SubCategoryViewModel svm)
    {
        Debug.LogFormat("你点击了 "+ svm.Category);
        foreach (var i in SubCategoryList)
        {
            i.Selected = false;
        }
        svm.Selected = true;
        _selectedSubCategory = svm;

        ShowSubCategory = false;
        ShowItem = true;
        ShowItemDetail = false;
        ViewModelList.Clear();
        NetworkFactory.SendOperationEvent(OperationEventCode.集市_商品列表, new object[] { _selectedCategory.Category,_selectedSubCategory.Category });
    }

    /// <summary>
    /// Nothing extra happens when the panel starts or finishes showing or hiding; these four
    /// overrides are empty.
    /// </summary>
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
}
