/*
 * Lists factions for the player to browse and apply to. OnShowStart requests the list, and the
 * handler for the 帮派_列表 sub event replaces ViewModelList with one ItemViewModel per faction
 * dictionary. For each item it derives a fullness status from the member counts and binds the
 * item's ClickCommand to OnClickFaction. OnClickFaction keeps at most one item selected, tracks it
 * in _selectedVm and mirrors its announcement into the top-level Announcement. 申请入帮 applies to the
 * selected faction, 一键申请 sends the list-wide apply request, and FactionCreate opens the creation
 * view.
 */
using Peppermint.DataBinding;
using MongoDB.Bson;
using UnityEngine;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using System.Collections.Generic;
using System.Collections;

public class 视图_帮派列表 : BaseViewModel<视图_帮派列表>
{
    #region 数据

    private string _announcement;
    public string Announcement
    {
        get { return _announcement; }
        set
        {
            SetProperty(ref _announcement, value, nameof(Announcement));
        }
    }
    /// <summary>
    /// Row model for one faction. FactionId is set by the constructor and carried into the join
    /// request, while Selected drives the row's highlight.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ItemViewModel(ObjectId id)
        {
            FactionId = id;
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                SetProperty(ref _selected, value);
            }
        }
        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set
            {
                SetProperty(ref _clickCommand, value);
            }
        }

        private ObjectId _factionId;
        public ObjectId FactionId
        {
            get { return _factionId; }
            set
            {
                SetProperty(ref _factionId, value);
            }
        }

        private string _factionName;
        public string FactionName
        {
            get { return _factionName; }
            set
            {
                SetProperty(ref _factionName, value);
            }
        }

        private byte _level;
        public byte Level
        {
            get { return _level; }
            set
            {
                SetProperty(ref _level, value);
            }
        }

        private FactionMemberAmountStatus _amountStatus;
        public FactionMemberAmountStatus AmountStatus
        {
            get { return _amountStatus; }
            set
            {
                SetProperty(ref _amountStatus, value);
            }
        }

        private byte _joinedAmount;
        public byte JoinedAmount
        {
            get { return _joinedAmount; }
            set
            {
                SetProperty(ref _joinedAmount, value);
            }
        }

        private byte _maxAmount;
        public byte MaxAmount
        {
            get { return _maxAmount; }
            set
            {
                SetProperty(ref _maxAmount, value);
            }
        }

        private string _leaderName;
        public string LeaderName
        {
            get { return _leaderName; }
            set
            {
                SetProperty(ref _leaderName, value);
            }
        }

        private string _announcement;
        public string Announcement
        {
            get { return _announcement; }
            set
            {
                SetProperty(ref _announcement, value);
            }
        }

        private int _number;
        public int Number
        {
            get { return _number; }
            set
            {
                SetProperty(ref _number, value);
            }
        }
    }
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// Fullness bands chosen in 帮派列表 from the joined/max ratio: 爆满 at 0.8 and above, 中等 from 0.3,
    /// and 空闲 below that.
    /// </summary>
    public enum FactionMemberAmountStatus : byte
    {
        空闲 = 0,
        中等 = 1,
        爆满 = 2,
    }

    #endregion

    protected override void OnStart()
    {

    }
    private void OnEnable()
    {
        // The subscription lasts only from OnEnable to OnDisable, so a list pushed while the
        // component is disabled is not handled here.
        NetworkFactory.AddSubEventListener(SubEventCode.帮派_列表, 帮派列表);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.帮派_列表, 帮派列表);
    }

    private void 帮派列表(EventData response)
    {
        response.Parameters.TryReadDic((byte)ParameterCode.Default, out IList factionlist);
        Debug.LogFormat("dis list count is " + factionlist.Count);
        // The list is rebuilt from scratch on every push, so any earlier items and their selection
        // flags are dropped.
        ViewModelList.Clear();
        foreach (Dictionary<byte, object> dict in factionlist)
        {
            // Fields are read by fixed keys. Default carries the value shown as Number, and
            // Message carries the announcement.
            dict.TryReadDic((byte)ParameterCode.Id, out ObjectId factionId);
            dict.TryReadDic((byte)2, out string factionName);
            dict.TryReadDic((byte)3, out byte level);
            dict.TryReadDic((byte)5, out byte joinedAmount);
            dict.TryReadDic((byte)6, out byte maxAmount);
            dict.TryReadDic((byte)ParameterCode.Target, out ObjectId leaderId);
            dict.TryReadDic((byte)12, out string LeaderName);
            dict.TryReadDic((byte)ParameterCode.Default, out int num);
            dict.TryReadDic((byte)ParameterCode.Message, out string announcement);

            var model = new ItemViewModel(factionId)
            {
                FactionName = factionName,
                Level = level,
                Number = num,
                JoinedAmount = joinedAmount,
                MaxAmount = maxAmount,
                LeaderName = LeaderName,
                Announcement = announcement,
            };
            // The count is cast to float before dividing to avoid integer division. For example,
            // 27/30 gives 0.9 (爆满), 12/30 gives 0.4 (中等) and 6/30 gives 0.2 (空闲). A MaxAmount of 0
            // gives Infinity (爆满), or NaN when 0 have joined, which fails both tests and lands in
            // 空闲.
            float rate = (float)joinedAmount /maxAmount;
            if (rate >= 0.8)
                model.AmountStatus = FactionMemberAmountStatus.爆满;
            else if (rate >= 0.3)
                model.AmountStatus = FactionMemberAmountStatus.中等;
            else
                model.AmountStatus = FactionMemberAmountStatus.空闲;

            // The lambda captures this iteration's model, so each row's command selects its own
            // item.
            model.ClickCommand = new DelegateCommand(() =>
            {
                OnClickFaction(model);
            });
            ViewModelList.Add(model);
        }
    }

    private ItemViewModel _selectedVm;
    private void OnClickFaction(ItemViewModel vm)
    {
        // Clicking the selected item again toggles it off, resets the announcement to 无 and
        // forgets the selection.
        if(vm.Selected)
        {
            vm.Selected = false;
            Announcement = "无";
            _selectedVm = null;
            return;
        }
        // Clearing every flag before setting the new one keeps at most one row selected, matching
        // _selectedVm.
        foreach(var dis in ViewModelList)
        {
            dis.Selected = false;
        }
        _selectedVm = vm;
        Announcement = vm.Announcement;
        vm.Selected = true;
    }

    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派_列表, new object[] { });
    }

    #region Unity Lifecycle

    protected override void OnShowFinished()
    {

    }

    protected override void OnHideStart()
    {
    }

    protected override void OnHideFinished()
    {

    }
    #endregion

    private void OnFactionCreate(OperationResponse response)
    {
    }

    public void FactionCreate()
    {
        视图_帮派_创建帮派.Show();
    }

    public void 申请入帮()
    {
        // Nothing is sent until a row is selected. The request then carries only that row's
        // FactionId.
        if (_selectedVm == null)
            return;

        var args = new object[] { _selectedVm.FactionId };
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派_申请入帮, args);
    }

    public void 一键申请()
    {
        // The list-wide request sends no faction ids, only the operation code.
        var args = new object[] { };
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派_申请入帮_列表, args);
    }
}
