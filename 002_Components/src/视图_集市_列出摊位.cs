/*
 * Shows the player's market stall as a fixed set of ten slots. OnStart builds the empty slots
 * once. Each time the view starts showing, it requests the stall contents, and the reply resets
 * every slot and then fills slots in order from the returned entries. Clicking a slot opens
 * 视图_集市_上架物品 when it holds nothing, or 视图_集市_重新上架 with the slot's GoodSn when it does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_集市_列出摊位 : BaseViewModel<视图_集市_列出摊位>
{
    /// <summary>
    /// Always rebuilds the list as exactly ten fresh slots, replacing any earlier ones.
    /// </summary>
    void ResetSlot(byte amount)
    {
        ViewModelList.Clear();
        for (int i = 0; i < 10; ++i)
        {
            AddSlot();
        }
    }

    /// <summary>
    /// A new slot starts with HasItem false and GoodSn null. Its click command captures this slot,
    /// so each slot reports itself.
    /// </summary>
    void AddSlot()
    {
        ItemViewModel vm = new ItemViewModel();
        vm.Status = BazaarStatusTypeCode.未开启;
        vm.ClickCommand = new DelegateCommand(() => { ClickSlot(vm); });
        ViewModelList.Add(vm);
    }

    /// <summary>
    /// HasItem, not Status, decides which view opens; the status is only logged.
    /// </summary>
    void ClickSlot(ItemViewModel vm)
    {
        Debug.LogFormat("ClickSlot " + vm.Status.ToString());
        if (!vm.HasItem)
        {
            // 还没上架
            视图_集市_上架物品.Show("");
            return;
        }
        Debug.LogFormat("--- clicked sn " + vm.GoodSn);
        视图_集市_重新上架.Show(vm.GoodSn);
    }

    protected override void OnStart()
    {
        ResetSlot(10);
    }

    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.集市_列出摊位);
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
        NetworkFactory.AddSubEventListener(SubEventCode.集市_列出摊位, On集市_列出摊位);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.集市_列出摊位, On集市_列出摊位);
    }

    /// <summary>
    /// Every slot is reset first, and the order matters. The search below compares GoodSn with the
    /// value Reset writes, but a slot made by AddSlot still holds null there. Without the reset, no
    /// slot would match and the first entry would fall into the full-stall branch.
    /// </summary>
    private void On集市_列出摊位(EventData response)
    {
        foreach (ItemViewModel vm in ViewModelList)
        {
            vm.Reset();
        }
        // Each entry is a dictionary with GoodSn at 1, the prop type id at 2, the count at 3, the
        // unit price at 4, the remaining hours at 5 and the status at 6.
        response.Parameters.TryReadDic(1, out IList idList);
        Debug.LogFormat("On集市_列出摊位 {0}", idList.Count);
        foreach (Dictionary<byte, dynamic> d in idList)
        {
            d.TryReadDic(1, out string goodSn);
            d.TryReadDic(2, out short propTypeId);
            d.TryReadDic(3, out int amount);
            d.TryReadDic(4, out float singlePrice);
            d.TryReadDic(5, out byte leftHours);
            d.TryReadDic(6, out BazaarStatusTypeCode status);
            // Takes the first free slot. If there are more entries than slots, an error is logged
            // and the remaining entries are dropped. An entry whose prop type is missing from the
            // meta table leaves its slot free, so the next entry takes that same slot.
            ItemViewModel vm = ViewModelList.FirstOrDefault(p => p.GoodSn == "");
            if (vm == null)
            {
                Debug.LogError("摊位已满");
                return;
            }
            PropObject propObject = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
            if (propObject != null)
            {
                vm.Setup(goodSn, propObject, status, amount, singlePrice, leftHours);
            }
        }
    }

    public void OnSellResponse(Components.Responses.SellToMarketResponse response)
    {
        视图_冒泡消息.ShowMessage("寄售成功");
    }

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// GoodSn and Meta are plain fields, not bound properties, so changing them alone sends the
    /// view no change notice. ClickSlot relies on HasItem to tell a filled slot from a free one.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public string GoodSn;
        public PropObject Meta;

        public BazaarStatusTypeCode Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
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


        public float Price
        {
            get => _price;
            set => SetProperty(ref _price, value);
        }


        public int Payment
        {
            get => _payment;
            set => SetProperty(ref _payment, value);
        }


        public byte Hours
        {
            get => _hours;
            set => SetProperty(ref _hours, value);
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

        public bool HasItem
        {
            get => _hasItem;
            set => SetProperty(ref _hasItem, value);
        }

        /// <summary>
        /// Fills a slot from one stall entry. Price keeps the unit price as sent, and no total is
        /// computed here.
        /// </summary>
        public void Setup(string goodSn, PropObject meta, BazaarStatusTypeCode status, int amount, float singlePrice, byte hours)
        {
            GoodSn = goodSn;
            Meta = meta;
            Name = meta.Name;
            Desc = meta.Desc;
            Status = status;
            Amount = amount;
            Price = singlePrice;
            Hours = hours;
            Sprite = meta.Icon;
            HasItem = true;
        }

        /// <summary>
        /// Returns the slot to the free state that the stall reply searches for.
        /// </summary>
        public void Reset()
        {
            GoodSn = "";
            Meta = null;
            Name = "";
            Desc = "";
            Status = default(BazaarStatusTypeCode);
            Amount = 0;
            Price = 0;
            Hours = 0;
            Sprite = "";
            Payment = 0;
            HasItem = false;
        }

        private BazaarStatusTypeCode _status;
        private string _name;
        private string _desc;
        private int _amount;
        private float _price;
        private int _payment;
        private byte _hours;
        private bool _selected;
        private ICommand _clickCommand;
        private string _sprite;
        private bool _hasItem;
    }

    public virtual void OnClickBuy()
    {
    }
}
