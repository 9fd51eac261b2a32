/*
 * Drives the level gift pack (等级礼包) screen. Each show requests the gift list, and the list reply
 * rebuilds ViewModelList. Each gift's reward entries are resolved against the PropObject meta
 * table into PropItemViewModel rows. A reminder event stores one award id, and the gift with that
 * id gets a red ring the next time the list is built. Clicking a gift clears the reminder and
 * sends a claim request, and the claim reply marks that gift as received. Handlers are registered
 * in OnEnable and removed in OnDisable.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using JetBrains.Annotations;
using Peppermint.DataBinding;

public class 视图_等级礼包 : BaseViewModel<视图_等级礼包>
{
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.C_等级礼包_礼包列表_3428, On等级礼包_列表);
        NetworkFactory.AddSubEventListener(SubEventCode.C_等级礼包_领取礼包_3429, On等级礼包_领取);
        NetworkFactory.AddSubEventListener(SubEventCode.D_等级礼包_礼包提醒_3435, On等级礼包提醒);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.C_等级礼包_礼包列表_3428, On等级礼包_列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.C_等级礼包_领取礼包_3429, On等级礼包_领取);
        NetworkFactory.RemoveSubEventListener(SubEventCode.D_等级礼包_礼包提醒_3435, On等级礼包提醒);
    }

    /// <summary>
    /// Only records the id; items already in ViewModelList are not touched. If a reminder for award
    /// 5 arrives while the list is shown, the ring appears only after the next list reply runs
    /// AddAwardItem.
    /// </summary>
    private void On等级礼包提醒(EventData response)
    {
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out short awardId);
        _redRingAwardId = awardId;
    }

    /// <summary>
    /// Sets only Received; the red ring was already cleared when the gift was clicked.
    /// </summary>
    private void On等级礼包_领取(EventData response)
    {
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out short awardId);
        var vm = ViewModelList.FirstOrDefault(p => p.AwardId == awardId);
        if (vm != null)
        {
            vm.Received = true;
        }
    }


    /// <summary>
    /// Each entry holds key 1 as the short award id, 2 as the name, 3 as the received flag and 4 as
    /// a list of IntIntItem. A prop element of another type makes Cast throw, and a missing prop
    /// list (null) throws before AddAwardItem is reached.
    /// </summary>
    private void On等级礼包_列表(EventData response)
    {
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out System.Collections.IList list);
        ViewModelList.Clear();

        foreach (Dictionary<byte, object> parameters in list)
        {
            GameUtils.TryReadDic(parameters, 1, out short awardId);
            GameUtils.TryReadDic(parameters, 2, out string awardName);
            GameUtils.TryReadDic(parameters, 3, out bool received);
            GameUtils.TryReadDic(parameters, 4, out System.Collections.IList props);
            AddAwardItem(awardId, awardName, props.Cast<IntIntItem>().ToList(), received);
        }
    }

    protected override void OnStart()
    { 
    }

    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.C_等级礼包_礼包列表_3428);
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
    /// Props whose Id has no entry in MetaTable&lt;PropObject&gt;.ItemList are skipped, so PropList
    /// can be shorter than props. Each lookup is a linear search over the meta table.
    /// </summary>
    private void AddAwardItem(short awardId, string awardName, List<IntIntItem> props, bool received)
    {
        ItemViewModel vm = new ItemViewModel();
        vm.AwardName = awardName;
        vm.AwardId = awardId;
        vm.Received = received;
        vm.ClickCommand = new DelegateCommand(() => OnClickCommand(vm));
        if (vm.AwardId == _redRingAwardId)
        {
            vm.ShowRedRing = true;
        }

        foreach (var item in props)
        {
            var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
            if (meta != null)
            {
                vm.PropList.Add(new PropItemViewModel(meta, item.V));
            }
        }

        ViewModelList.Add(vm);
    }

    /// <summary>
    /// Clears the reminder locally before the server answers. Received changes only in On等级礼包_领取.
    /// </summary>
    private void OnClickCommand(ItemViewModel vm)
    {
        _redRingAwardId = 0;
        vm.ShowRedRing = false;
        NetworkFactory.SendOperationEvent(OperationEventCode.C_等级礼包_领取礼包_3429, vm.AwardId);
    }

    /// <summary>
    /// AwardId is a plain field without change notification; it is set once in AddAwardItem before
    /// the item is added to the list.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public short AwardId;

        private string _awardName;

        public string AwardName
        {
            get => _awardName;
            set => SetProperty(ref _awardName, value, nameof(AwardName));
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, nameof(ClickCommand));
        }

        private bool _received;

        public bool Received
        {
            get => _received;
            set => SetProperty(ref _received, value, nameof(Received));
        }
        
        private bool _showRedRing;

        public bool ShowRedRing
        {
            get => _showRedRing;
            set => SetProperty(ref _showRedRing, value, nameof(ShowRedRing));
        }

        public ObservableList<PropItemViewModel> PropList { get; set; } = new ObservableList<PropItemViewModel>();
    }

    /// <summary>
    /// The constructor captures meta, so clicking the prop opens the static detail view for that
    /// exact prop. Sprite holds the meta's Icon string.
    /// </summary>
    public class PropItemViewModel : BindableObject
    {
        public PropItemViewModel(PropObject meta, int amount)
        {
            ClickPropMeta = new DelegateCommand(() => { 视图_道具静态详情.Show(meta); });
            Sprite = meta.Icon;
            Amount = amount;
        }

        private int _amount;

        public int Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value, nameof(Amount));
        }

        private string _sprite;

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, nameof(Sprite));
        }

        private ICommand _clickPropMeta;

        public ICommand ClickPropMeta
        {
            get => _clickPropMeta;
            set => SetProperty(ref _clickPropMeta, value, nameof(ClickPropMeta));
        }
    }

    /// <summary>
    /// Holds the award id from the last reminder and is reset to 0 by a click. It is read only when
    /// AddAwardItem builds items.
    /// </summary>
    private short _redRingAwardId;
}
