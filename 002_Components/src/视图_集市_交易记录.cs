/*
 * Shows two trade-record tables built from one server reply. The reply's first list fills
 * SellerViewModelList and its second fills BuyerViewModelList, and each row shows the prop's name
 * and icon, the count and the line total. 交易_物品下架 and 交易_物品上架 both respond by requesting the
 * record again, so it refreshes after either change.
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
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_集市_交易记录 : BaseViewModel<视图_集市_交易记录>
{
    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// Keys 1 and 2 each hold a list of dictionaries, with the prop type id at 1, the count at 2
    /// and the unit price at 3. Each table is cleared before it is refilled, so a repeated reply
    /// replaces its rows. Entries whose prop type is missing from the meta table are skipped.
    /// </summary>
    private void 交易_交易记录(EventData response)
    {
        response.Parameters.TryReadDic(1, out IList itemList);
        response.Parameters.TryReadDic(2, out IList itemList2);
        Debug.LogFormat("交易_交易记录 {0},{1}", itemList.Count, itemList2.Count);
        SellerViewModelList.Clear();
        foreach (Dictionary<byte, dynamic> itemInfo in itemList)
        {
            itemInfo.TryReadDic(1, out short propTypeId);
            itemInfo.TryReadDic(2, out int amount);
            itemInfo.TryReadDic(3, out int price);
            PropObject propObject = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);    
            if (propObject != null)
            {
                ItemViewModel vm = new ItemViewModel();
                vm.Sprite = propObject.Icon;
                vm.Amount = amount;
                // The row price is the line total, not the unit price, so 4 items at 25 show 100.
                vm.Price = price * amount;
                vm.Name = propObject.Name;
                SellerViewModelList.Add(vm);
            }
        }
        BuyerViewModelList.Clear();
        foreach (Dictionary<byte, dynamic> itemInfo in itemList2)
        {
            itemInfo.TryReadDic(1, out short propTypeId);
            itemInfo.TryReadDic(2, out int amount);
            itemInfo.TryReadDic(3, out int price);
            PropObject propObject = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
            if (propObject != null)
            {
                ItemViewModel vm = new ItemViewModel();
                vm.Sprite = propObject.Icon;
                vm.Amount = amount;
                vm.Price = price * amount;
                vm.Name = propObject.Name;
                BuyerViewModelList.Add(vm);
            }
        }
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
    /// Both handlers ignore the event payload and only request a fresh record.
    /// </summary>
    private void 交易_物品下架(EventData response)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.集市_交易记录);
    }

    private void 交易_物品上架(EventData response)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.集市_交易记录);
    }

    public ObservableList<ItemViewModel> SellerViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    
    public ObservableList<ItemViewModel> BuyerViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// A display row for the record tables. Unlike the listing view's row, it has no id and no
    /// click command.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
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


        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }

        private string _name;
        private int _amount;
        private int _price;
        private string _sprite;
    }
}
