/*
 * Lists growth fund entries. Showing the view requests all fund info, and the reply clears
 * ItemList and rebuilds it from FundItemContract entries. Each row's buy command sends that row's
 * Id, and 一键领取收益 sends a request with no arguments. The listener is active only between OnEnable
 * and OnDisable.
 */
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 视图_成长基金 : BaseViewModel<视图_成长基金>
{
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.福利_成长基金_全部信息, this.On福利_成长基金_全部信息);
    }
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_成长基金_全部信息, this.On福利_成长基金_全部信息);
    }
    private void On福利_成长基金_全部信息(EventData response)
    {

        // A missing key 1 or a null list is replaced by an empty one, so such a reply just clears
        // the rows.
        if (!GameUtils.TryReadDic(response.Parameters, 1, out IList data) || data == null)
            data = new List<object>();
        Debug.LogFormat("------------ On福利_成长基金_全部信息 {0}", data.Count);
        this.ItemList.Clear();
        foreach (Dictionary<byte, object> item in data)
        {
            var itemContract = new FundItemContract();
            NetworkDataContract<FundItemContract>.Deserialize(item, itemContract);
            var vm = new ItemViewModel();
            // The lambda captures vm, so each row's buy request carries its own Id.
            vm.BuyCommand = new DelegateCommand(() => this.OnBuyCommand(vm));
            vm.Setup(itemContract);
            this.ItemList.Add(vm);
        }
    }

    private void OnBuyCommand(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_成长基金_购买, vm.Id);
    }

    public void 一键领取收益()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_成长基金_一键领取);
    }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_成长基金_全部信息);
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

    public ObservableList<ItemViewModel> ItemList { get; set; }
        = new ObservableList<ItemViewModel>();

    public class ItemViewModel : BindableObject
    {
        /// <summary>
        /// Plain field without change notification; only Setup assigns it.
        /// </summary>
        public byte Id;

        private string _fundName;

        public string FundName
        {
            get { return _fundName; }
            set { SetProperty(ref _fundName, value); }
        }

        private int _price;

        public int Price
        {
            get { return _price; }
            set { SetProperty(ref _price, value); }
        }

        private int _monthRate;

        public int MonthRate
        {
            get { return _monthRate; }
            set { SetProperty(ref _monthRate, value); }
        }

        private int _dayReturn;

        public int DayReturn
        {
            get { return _dayReturn; }
            set { SetProperty(ref _dayReturn, value); }
        }

        private int _monthReturn;

        public int MonthReturn
        {
            get { return _monthReturn; }
            set { SetProperty(ref _monthReturn, value); }
        }

        private int _remainAmount;

        public int RemainAmount
        {
            get { return _remainAmount; }
            set { SetProperty(ref _remainAmount, value); }
        }

        private int _pendingAmount;

        public int PendingAmount
        {
            get { return _pendingAmount; }
            set { SetProperty(ref _pendingAmount, value); }
        }

        private int _profit;

        public int Profit
        {
            get { return _profit; }
            set { SetProperty(ref _profit, value); }
        }

        private ICommand _buyCommand;

        public ICommand BuyCommand
        {
            get { return _buyCommand; }
            set { SetProperty(ref _buyCommand, value); }
        }

        public void Setup(FundItemContract c)
        {
            this.Id = c.Id;
            this.Price = c.Price;
            this.MonthRate = c.MonthRate;
            this.DayReturn = c.DayReturn;
            // Stored as the contract's MonthReturn minus Price. For example, 1300 with Price 1000
            // gives 300.
            this.MonthReturn = c.MonthReturn - c.Price;
            this.RemainAmount = c.RemainAmount;
            this.PendingAmount = c.PendingAmount;
            this.Profit = c.Profit;
            this.FundName = c.Name;
        }
    }
}
