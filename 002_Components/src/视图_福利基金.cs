/*
 * Shows the level-up fund: whether it is active, the amount remaining, and one row per level
 * reward. Opening the panel sends a LevelUpAward request, and the LevelUpAward reply rebuilds the
 * rows. Clicking a row sends a claim for that row's level, and 购买基金 sends a purchase request.
 * Neither click changes local state, so the view only changes when the server pushes another
 * LevelUpAward event.
 */
using System.Collections;
using System.Collections.Generic;

using ExitGames.Client.Photon;
using UnityEngine;
using Peppermint.DataBinding;

using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;

using Assets.Scripts;
public class 视图_福利基金 : BaseViewModel<视图_福利基金>
{
    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.LevelUpAward, On福利基金信息);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.LevelUpAward, On福利基金信息);
    }

    /// <summary>
    /// Key 1 sets IsFundActive and key 2 sets RemainAmount. Key 3 is a list of dictionaries, each
    /// deserialized into a LevelUpAwardItemContract. ItemList is cleared first, so each event
    /// replaces all rows.
    /// </summary>
    void On福利基金信息(EventData response)
    {
        bool status;
        response.Parameters.TryReadDic(1, out status);

        int remainAmount;
        response.Parameters.TryReadDic(2, out remainAmount);

        IList list;
        response.Parameters.TryReadDic(3, out list);

        IsFundActive = status;
        RemainAmount = remainAmount;
        ItemList.Clear();

        foreach (Dictionary<byte, object> item in list)
        {
            var contract = new LevelUpAwardItemContract();
            NetworkDataContract<LevelUpAwardItemContract>.Deserialize(item, contract);

            var vm = new ItemViewModel { Status = contract.Status, Level = contract.Level, Crystal = contract.Crystal };
            // The closure captures its own vm, so each row claims its own level.
            vm.ClickCommand = new DelegateCommand(() =>
            {
                OnClickItem(vm);
            });
            ItemList.Add(vm);
        }
    }

    /// <summary>
    /// Sends only the level. The server reply decides whether the claim succeeds.
    /// </summary>
    void OnClickItem(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.领取福利基金, vm.Level);
    }

    public void 购买基金()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.购买基金);
    }

    int _remainAmount;
    public int RemainAmount
    {
        get { return _remainAmount; }
        set { SetProperty(ref _remainAmount, value); }
    }

    bool _isFundActive;
    public bool IsFundActive
    {
        get { return _isFundActive; }
        set { SetProperty(ref _isFundActive, value); }
    }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.LevelUpAward);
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

    #region Data

    /// <summary>
    /// One reward row. Status comes from the contract as a TotalPayItemStatus, and Crystal is the
    /// reward amount shown.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        int _level;
        public int Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value); }
        }

        int _crystal;
        public int Crystal
        {
            get { return _crystal; }
            set { SetProperty(ref _crystal, value); }
        }

        TotalPayItemStatus _status;
        public TotalPayItemStatus Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

        ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }
    }

    #endregion
}
