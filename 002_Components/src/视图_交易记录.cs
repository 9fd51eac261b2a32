/*
 * Shows the player's trade history as separate buyer and seller lists. Each history event carries
 * a list of byte-keyed entries. These are deserialized into TradeLogContract, matched with their
 * PropObject meta and turned into display rows. ShowSellLog records which list was filled last,
 * and the view is shown afterwards. Two further handlers ignore their event data and send a fresh
 * trade query.
 */
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Collections.Generic;
using System.Linq;


public class 视图_交易记录 : BaseViewModel<视图_交易记录>
{
    /// <summary>
    /// Each list is rebuilt from scratch by its own event handler, so it holds only the latest
    /// reply.
    /// </summary>
    public ObservableList<ItemViewModel> SellerViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> BuyerViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.交易_购买记录, On交易_买入记录);
        NetworkFactory.AddSubEventListener(SubEventCode.交易_出售记录, On交易_卖出记录);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.交易_购买记录, On交易_买入记录);
        NetworkFactory.RemoveSubEventListener(SubEventCode.交易_出售记录, On交易_卖出记录);
    }

    /// <summary>
    /// True after a sell-record event and false after a buy-record event, which lets the bound view
    /// switch between the two lists.
    /// </summary>
    bool _showSellLog = false;

    public bool ShowSellLog { get => _showSellLog; set => SetProperty(ref _showSellLog, value); }

    void On交易_卖出记录(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out System.Collections.IList viewModelList);

        SellerViewModelList.Clear();

        // Entries whose PropTypeId has no PropObject in the meta table are left out, so the row
        // count can be lower than the entry count.
        foreach (Dictionary<byte, object> item in viewModelList)
        {
            TradeLogContract contract = new TradeLogContract();
            NetworkDataContract<TradeLogContract>.Deserialize(item, contract);


            var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == contract.PropTypeId);
            if (meta != null)
            {
                ItemViewModel vm = new ItemViewModel();
                vm.Id = contract.Id;
                vm.PropName = meta.DisplayName;
                vm.Price = contract.Price;
                vm.TotalPrice = contract.TotalPrice;
                vm.TotalReceived = contract.TotalReceived;
                vm.TotalTax = contract.TotalTax;
                // The backslash-escaped colons emit literal colons rather than the culture's time
                // separator, and the year, month and day characters are literal text in the
                // format.
                vm.CreatedAt = contract.CreatedAt.ToString("yyyy年MM月dd日HH\\:mm\\:ss");
                vm.Amount = contract.Amount;

                SellerViewModelList.Add(vm);
            }

        }


        ShowSellLog = true;
        Instance.View.Show(false);
    }

    /// <summary>
    /// Uses the same conversion as the sell handler, but fills BuyerViewModelList and sets
    /// ShowSellLog to false.
    /// </summary>
    void On交易_买入记录(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out System.Collections.IList viewModelList);
        BuyerViewModelList.Clear();

        foreach (Dictionary<byte, object> item in viewModelList)
        {
            TradeLogContract contract = new TradeLogContract();
            NetworkDataContract<TradeLogContract>.Deserialize(item, contract);

            var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == contract.PropTypeId);
            if (meta != null)
            {
                ItemViewModel vm = new ItemViewModel();
                vm.Id = contract.Id;
                vm.PropName = meta.DisplayName;
                vm.Price = contract.Price;
                vm.TotalPrice = contract.TotalPrice;
                vm.TotalReceived = contract.TotalReceived;
                vm.TotalTax = contract.TotalTax;
                vm.CreatedAt = contract.CreatedAt.ToString("yyyy年MM月dd日HH\\:mm\\:ss");
                vm.Amount = contract.Amount;

                BuyerViewModelList.Add(vm);
            }

        }



        ShowSellLog = false;

        Instance.View.Show(false);
    }

    protected override void OnStart()
    {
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

    /// <summary>
    /// This handler and the next both discard the event and send 交易_查询 with no arguments.
    /// </summary>
    void 交易_物品下架(ExitGames.Client.Photon.EventData response)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.交易_查询);
    }

    void 交易_物品上架(ExitGames.Client.Photon.EventData response)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.交易_查询);
    }

    /// <summary>
    /// A flat row of trade record values copied from TradeLogContract; CreatedAt holds already
    /// formatted text.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
        public string PropName { get => _propName; set => SetProperty(ref _propName, value, false); }
        public int Amount { get => _amount; set => SetProperty(ref _amount, value, false); }
        public int Price { get => _price; set => SetProperty(ref _price, value, false); }
        public int TotalPrice { get => _totalPrice; set => SetProperty(ref _totalPrice, value, false); }
        public int TotalTax { get => _totalTax; set => SetProperty(ref _totalTax, value, false); }
        public int TotalReceived { get => _totalReceived; set => SetProperty(ref _totalReceived, value, false); }
        public string CreatedAt { get => _createdAt; set => SetProperty(ref _createdAt, value, false); }

        string _propName;
        int _amount;
        int _price;

        int _totalPrice;
        int _totalTax;
        int _totalReceived;
        string _createdAt;
    }
}
