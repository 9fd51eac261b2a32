/*
 * Backs a data-bound screen listing the items a seller has on sale, registered with the binding
 * system as ListSellerOnSaleItemsViewModel. OnListResponse rebuilds ViewModelList from a server
 * response, looks up each item's prop metadata for its icon, name and description, and attaches a
 * click command. Clicking an item selects it exclusively, copies its fields into
 * RightDetailViewModel, shows the detail panel and sets SellAmount from the item's amount.
 * OnSellResponse hides the view when a resell response arrives.
 */
using System.Linq;
using Components.Responses;
using Doozy.Engine.UI;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using Peppermint.DataBinding;
using MongoDB.Bson;
using UnityEngine;

public class 重新上架视图 : BindableMonoBehaviour
{
    /// <summary>
    /// Overwritten by each Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static 重新上架视图 Instance;
    public UIView _View;

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    public DetailViewModel RightDetailViewModel { get; set; } = new DetailViewModel();

    private bool _showRightDetail;
    public bool ShowRightDetail
    {
        get => _showRightDetail;
        set => SetProperty(ref _showRightDetail, value);
    }
    /// <summary>
    /// Filled from the clicked item's Amount in OnClickItem.
    /// </summary>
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

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Bindings look this object up by the name given here.
        BindingHelper.AddSource("ListSellerOnSaleItemsViewModel", this);
    }

    public void 打开重新上架页面()
    {
        _View.Show();
    }


    /// <summary>
    /// Uses the same click wiring as OnListResponse; the lambda captures vm, so each command
    /// selects its own item.
    /// </summary>
    protected void AddOne(ItemViewModel vm)
    {
        vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });
        ViewModelList.Add(vm);
    }

    protected void OnClickItem(ItemViewModel vm)
    {
        // Clearing every item first keeps at most one item Selected.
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

        SellAmount = vm.Amount;


        // Needs vm.Meta to be set, as it is for items built by OnListResponse.
        Debug.LogFormat("you click at {0},{1}", vm.Meta.Id, vm.Meta.Name);
    }

    private void OnEnable()
    {
    }


    public void OnListResponse(ListSellerOnSaleItemsResponse response)
    {
        Debug.LogFormat("OnListResponse " + response.ItemList.Count, "");
        // Cleared before adding, so a repeated response replaces the list instead of appending to
        // it.
        ViewModelList.Clear();
        foreach (var serialized in response.ItemList.ToList())
        {
            // Each entry is a dictionary keyed by Param byte codes; the unboxing casts need the
            // stored values to be exactly ObjectId and int.
            var id = (ObjectId)serialized[(byte)Param.Id];
            var propMetaId = (int)serialized[(byte)Param.PropMetaId];
            var amount = (int)serialized[(byte)Param.Amount];
            var propId = (ObjectId)serialized[(byte)Param.PropId];
            var vm = new ItemViewModel(id);
            vm.Amount = amount;
            // Finds the metadata row whose Id equals propMetaId to supply the icon, name and
            // description.
            PropObject prop = MetaTable<PropObject>.ItemList.FirstOrDefault(p => { return p.Id == propMetaId; });
            vm.Sprite = prop.Icon;
            vm.Meta = prop;
            vm.Name = prop.Name;
            vm.Desc = prop.Desc;
            vm.PropId = propId;
            vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });
            ViewModelList.Add(vm);
        }
    }

    public void OnSellResponse(ReSellToMarketResponse response)
    {
        _View.Hide(true);
    }

    public void OnRetrieveResponse(RetrieveFromMarketResponse response)
    {
    }

    public virtual void ReSellToMarket()
    {
    }

    public void RetrieveFromMarket()
    {
    }

    /// <summary>
    /// Row model for one listing: Id comes from Param.Id, PropId from Param.PropId, and Meta is its
    /// table entry. Properties raise change notifications for bindings.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;

        public ObjectId PropId;

        public PropObject Meta;
        private string _name;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, "Name", false);
        }

        private string _desc;

        public string Desc
        {
            get => _desc;
            set => SetProperty(ref _desc, value, "Desc", false);
        }

        private int _amount;

        public int Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value, "Amount", false);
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

        public ItemViewModel(ObjectId id)
        {
            Id = id;
        }
    }

    /// <summary>
    /// Right-panel model filled by OnClickItem; Id stays ObjectId.Empty until an item is clicked.
    /// </summary>
    public class DetailViewModel : BindableObject
    {
        public ObjectId Id = ObjectId.Empty;
        private string _name;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, "Name", false);
        }

        private string _desc;

        public string Desc
        {
            get => _desc;
            set => SetProperty(ref _desc, value, "Desc", false);
        }

        private ICommand _buyCommand;

        public ICommand BuyCommand
        {
            get => _buyCommand;
            set => SetProperty(ref _buyCommand, value, "BuyCommand", false);
        }

        private string _sprite;

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, "Sprite", false);
        }
    }
}
