/*
 * Shows a history of changes to a currency balance. Each show sends a request, and the matching
 * sub-event replaces the whole list with the records it carries. Each record is a dictionary
 * giving the transaction type, the amount, the resulting balance and the creation time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Peppermint.DataBinding;

public class 视图_元宝变更记录 : BaseViewModel<视图_元宝变更记录>
{
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    public class ItemViewModel : BindableObject
    {
        TransactionTypeCode _transactionType;
        string _amount;
        int _balance;
        DateTime _createdAt;

        public TransactionTypeCode TransactionType
        {
            get => _transactionType;
            set => SetProperty(ref _transactionType, value);
        }

        public string Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public int Balance
        {
            get => _balance;
            set => SetProperty(ref _balance, value);
        }

        public DateTime CreatedAt
        {
            get => _createdAt;
            set => SetProperty(ref _createdAt, value);
        }
    }

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.货币_元宝变更记录, 货币_元宝变更记录);
    }


    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.货币_元宝变更记录, 货币_元宝变更记录);
    }

    void 货币_元宝变更记录(EventData response)
    {
        // Key 1 holds the list of records; the foreach casts each element to a byte-keyed
        // dictionary.
        response.Parameters.TryReadDic(1, out IList list);

        // Clearing before filling makes each response replace the shown history instead of adding
        // to it.
        ViewModelList.Clear();

        foreach (Dictionary<byte, object> data in list)
        {
            data.TryReadDic(1, out TransactionTypeCode transactionType);
            data.TryReadDic(2, out int amount);
            data.TryReadDic(3, out int balance);
            data.TryReadDic(4, out DateTime createdAt);

            var item = new ItemViewModel();
            item.TransactionType = transactionType;

            // Only positive amounts get an explicit plus sign, since ToString already writes a
            // minus for negative ones: 50 becomes +50, -20 stays -20 and 0 stays 0.
            if (amount > 0)
            {
                item.Amount = "+" + amount;
            }
            else
            {
                item.Amount = amount.ToString();
            }

            item.Balance = balance;
            item.CreatedAt = createdAt;

            ViewModelList.Add(item);
        }
    }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        // Asks for fresh records on every show; the list fills when the response event arrives.
        NetworkFactory.SendOperationEvent(OperationEventCode.货币_元宝变更记录);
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
