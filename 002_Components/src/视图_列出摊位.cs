/*
 * Lists the player's market stall slots. Showing the view sends Op2900. The SubEvent2900 reply is
 * rebuilt into ViewModelList with one ItemViewModel per slot, and a SubEvent2904 event sends
 * Op2900 again so the list refreshes. Clicking a slot sends Op2908 with that slot's id, while
 * StartSell sends Op2908 with ObjectId.Empty. Both listeners exist only while the component is
 * enabled.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_列出摊位 : BaseViewModel<视图_列出摊位> {
    /// <summary>
    /// Bindable state for one slot. Id and Meta are plain fields with no change notification; the
    /// other values notify bindings through SetProperty.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;

        public Hope.Common.Meta.Model.PropObject Meta;

        private string _name;
        private string _desc;

        private MarketSlotStatus _status;

        public MarketSlotStatus Status
        {
            get { return _status;}
            set { SetProperty(ref _status, value); }
        }

        public string Name
        {
            get { return _name;}
            set { SetProperty(ref _name, value); }
        }

        public string Desc
        {
            get { return _desc;}
            set { SetProperty(ref _desc, value); }
        }

        private int _amount;

        public int Amount
        {
            get { return _amount;}
            set { SetProperty(ref _amount, value); }
        }

        private int _price;

        public int Price
        {
            get { return _price;}
            set { SetProperty(ref _price, value); }
        }

        private bool _hasPayment;

        public bool HasPayment
        {
            get { return _hasPayment;}
            set { SetProperty(ref _hasPayment, value); }
        }

        private int _hours;

        public int Hours
        {
            get { return _hours;}
            set { SetProperty(ref _hours, value); }
        }

        private string _timeStr;

        public string TimeStr
        {
            get { return _timeStr;}
            set { SetProperty(ref _timeStr, value); }
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected;}
            set { SetProperty(ref _selected, value); }
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get { return _clickCommand;} 
            set { SetProperty(ref _clickCommand, value); }
        }

        private string _sprite;

        public string Sprite
        {
            get { return _sprite;} 
            set { SetProperty(ref _sprite, value); }
        }
        
        private bool _hasItem;

        public bool HasItem
        {
            get { return _hasItem;}
            set { SetProperty(ref _hasItem, value); }
        }

        /// <summary>
        /// Copies the slot data, plus the display name, description and icon taken from meta, which
        /// must not be null. singlePrice is stored in Price exactly as given.
        /// </summary>
        public void Setup(ObjectId id, PropObject meta, MarketSlotStatus status, int amount, int singlePrice, int hours, bool hasPayment)
        {
            Id = id;
            Meta = meta;
            Name = meta.DisplayName;
            Desc = meta.Desc;
            Status = status;
            Amount = amount;
            Price = singlePrice;
            Hours = hours;
            Sprite = meta.Icon;
            HasPayment = hasPayment;
            // Values up to 60 are shown as the number followed by 分钟. Larger values are divided by
            // 60 and rounded up before 小时 is added, e.g. 61 gives 2 and 150 gives 3; 0 gives 0分钟.
            if (Hours <= 60)
            {
                TimeStr = Hours + "分钟";
            }
            else
            {
                TimeStr = ((int) Math.Ceiling(Hours / 60f)) + "小时";
            }
        }

        /// <summary>
        /// Returns the slot to an empty Open state, with "-" as the time text.
        /// </summary>
        public void Reset()
        {
            Id = ObjectId.Empty;
            Meta = null;
            Name = "";
            Desc = "";
            Status = MarketSlotStatus.Open;
            Amount = 0;
            Price = 0;
            Hours = 0;
            Sprite = "";
            HasPayment = false;
            TimeStr = "-";
        }
    }

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// Each new slot starts Open. Its command captures this same vm, so a click sends whatever Id
    /// the slot holds at click time.
    /// </summary>
    private ItemViewModel AddSlot()
    {
        var vm = new ItemViewModel {Status = MarketSlotStatus.Open};
        vm.ClickCommand = new DelegateCommand(() =>
        {
            ClickSlot(vm);
        });
        ViewModelList.Add(vm);
        return vm;
    }

    public void StartSell()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Op2908, new object[]
        {
            ObjectId.Empty
        });
    }
    
    private void ClickSlot(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Op2908, new object[]
        {
            vm.Id
        });
    }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Op2900);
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
    
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.SubEvent2900, 交易_列出摊位);
        NetworkFactory.AddSubEventListener(SubEventCode.SubEvent2904, 交易_物品下架);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.SubEvent2900, 交易_列出摊位);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SubEvent2904, 交易_物品下架);
    }

    private void 交易_物品下架(EventData response)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Op2900);
    }

    private void 交易_列出摊位(EventData response)
    {
        // Every existing item is reset before the list is cleared.
        foreach (var vm in ViewModelList)
        {
            vm.Reset();
        }

        // Key 1 of the reply holds the slot list. Each entry is a byte-keyed dictionary whose keys
        // 1 to 7 hold the id, prop type id, amount, price, hours, payment flag and status.
        GameUtils.TryReadDic(response.Parameters, 1, out System.Collections.IList slots);

        Debug.LogFormat("交易_列出摊位 {0}", slots.Count);
        
        // The list is rebuilt from scratch, so slot order follows the order of the reply.
        ViewModelList.Clear();
        
        foreach (System.Collections.Generic.Dictionary<byte,object> pair in slots)
        {
            GameUtils.TryReadDic(pair, 1, out ObjectId id);
            GameUtils.TryReadDic(pair, 2, out short propTypeId);
            GameUtils.TryReadDic(pair, 3, out int amount);
            GameUtils.TryReadDic(pair, 4, out int price);
            GameUtils.TryReadDic(pair, 5, out int hours);
            GameUtils.TryReadDic(pair, 6, out bool hasPayment);
            GameUtils.TryReadDic(pair, 7, out MarketSlotStatus status);
            
            // A slot is added for every entry, even when no meta matches. Such a slot keeps only
            // its initial Open status and gets no name, price or time text.
            var vm = AddSlot();
            
            // Meta is found by a linear search of the prop table on the short type id, and the
            // first match is used.
            var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
            
            if (meta != null)
            {
                vm.Setup(id, meta, status, amount, price, hours, hasPayment);
            }
        }

    }
    
    /// <summary>
    /// Shows a confirmation pop-up only; the response contents are not read.
    /// </summary>
    public void OnSellResponse(Components.Responses.SellToMarketResponse response)
    {
        视图_冒泡消息.ShowMessage("寄售成功");
    }

	public virtual void OnClickBuy()
	{
	}
}
