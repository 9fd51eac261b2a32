/*
 * View model for a list of a seller's available items, registered for data binding under the name
 * "SellerAvailablePropsViewModel". OnListResponse rebuilds ViewModelList from a server response
 * and fills each row from the PropObject meta table. Clicking a row selects that row alone, copies
 * its id, name, description and sprite into RightDetailViewModel, and shows the detail pane.
 * Instance points at the most recently awoken component so other code can reach it statically.
 * SellAmount and SellPrice are bound values, and the amount buttons step SellAmount by one per
 * click.
 */
using System.Linq;
using Components.Responses;
using Doozy.Engine.UI;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class SellerAvailablePropsViewModel : BindableMonoBehaviour
{
    /// <summary>
    /// The bound list of rows, emptied and refilled on each list response.
    /// </summary>
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    /// <summary>
    /// One shared detail object; a row click overwrites its fields rather than replacing the
    /// object.
    /// </summary>
    public DetailViewModel RightDetailViewModel { get; set; } = new DetailViewModel();

    public static SellerAvailablePropsViewModel Instance;
    
    /// <summary>
    /// Id is a plain field, so changing it raises no change notification, unlike the
    /// SetProperty-backed properties.
    /// </summary>
    public class DetailViewModel : BindableObject
    {
        private string _name;
        private string _desc;
        /// <summary>
        /// Stays ObjectId.Empty until a row is clicked.
        /// </summary>
        public ObjectId Id = ObjectId.Empty;
        private ICommand _buyCommand;
        private string _sprite;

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

        public ICommand BuyCommand
        {
            get => _buyCommand;
            set => SetProperty(ref _buyCommand, value);
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }
    }

    public UIView _View;
    
    
    private bool _showRightDetail;
    public bool ShowRightDetail
    {
        get => _showRightDetail;
        set => SetProperty(ref _showRightDetail, value);
    }
    
    
    private int _sellAmount;

    public int SellAmount
    {
        get => _sellAmount;
        set => SetProperty(ref _sellAmount, value);
    }

    private int _sellPrice;

    public int SellPrice
    {
        get => _sellPrice;
        set => SetProperty(ref _sellPrice, value);
    }

    private void Awake()
    {
        // Set in Awake, so it is available before any Start runs, including this object's own
        // binding registration.
        Instance = this;
    }

    private void Start()
    {
        // Registers under a fixed name; bindings elsewhere look this source up by that string.
        BindingHelper.AddSource("SellerAvailablePropsViewModel", this);
    }

    /// <summary>
    /// 打开上架页面
    /// </summary>
    public void 打开上架页面()
    {
        _View.Show(false);
    }
    
    /// <summary>
    /// Wires rows the same way OnListResponse does: each command captures its own vm, so a click
    /// selects that row.
    /// </summary>
    protected void AddOne(ItemViewModel vm)
    {
        vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));
        ViewModelList.Add(vm);
    }
    
    public class ItemViewModel : BindableObject
    {
        /// <summary>
        /// The server-side id of the row; Meta holds the matching meta-table entry.
        /// </summary>
        public ObjectId Id;
        public PropObject Meta;

        private string _name;
        private string _desc;
        private int _amount;
        private bool _selected;
        private ICommand _clickCommand;
        private string _sprite;

        public ItemViewModel(ObjectId id)
        {
            Id = id;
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

        /// <summary>
        /// 是否被选中
        /// </summary>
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
    }
    
    protected void OnClickItem(ItemViewModel vm)
    {
        // Clears every row first, so at most one row stays selected.
        foreach (var item in ViewModelList)
        {
            item.Selected = false;
        }
        vm.Selected = true;
        RightDetailViewModel.Id = vm.Id;
        RightDetailViewModel.Name = vm.Name;
        RightDetailViewModel.Desc = vm.Desc;
        RightDetailViewModel.Sprite = vm.Sprite;
        ShowRightDetail = true;
        // Reads vm.Meta, which OnListResponse sets on each row it builds.
        Debug.LogFormat("you click at {0},{1}",vm.Meta.Id,vm.Meta.Name);
    }

    private void OnEnable()
    {
    }

    /// <summary>
    /// 当列表返回
    /// </summary>
    /// <param name="response"></param>
    public void OnListResponse(ListSellerAvailableItemsResponse response)
    {
        // Cleared before refilling, so the list reflects only the latest response.
        ViewModelList.Clear();
        foreach (var item in response.ItemList.ToList())
        {
            // Entries are read by position: slot 1 is the ObjectId, slot 2 the prop meta id and
            // slot 3 the amount, and slot 0 is not read. A cast throws if a slot holds another
            // type.
            var id = (ObjectId)item[1];
            var propMetaId = (int)item[2];
            var amount = (int)item[3];
            
            var vm = new ItemViewModel(id);
            vm.Amount = amount;
            //为道具设置名称
            var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propMetaId);
            vm.Sprite = meta.Icon;
            vm.Meta = meta;
            vm.Name = meta.Name;
            vm.Desc = meta.Desc;
            
            vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));
            ViewModelList.Add(vm);
        }
    }

    public void OnSellResponse(SellToMarketResponse response)
    {
        // Only shows a message; no field of the response is read.
        视图_冒泡消息.ShowMessage("寄售成功");
    }
    
    
    
    public virtual void OnClickBuy()
    {
  
    }

    /// <summary>
    /// Each click changes SellAmount by one, and SetProperty raises the change notification.
    /// </summary>
    public void OnClickAddAmount()
    {
        SellAmount++;
    }
    
    public void OnClickDecreaseAmount()
    {
        SellAmount--;
    }
}
