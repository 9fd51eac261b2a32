/*
 * Shows the daily check-in rewards and a level-gift reminder flag, both driven by server pushes.
 * OnShowStart requests the reward list, and 福利_签到_奖励列表 rebuilds ViewModelList and CheckinAmount
 * from the reply. Each item's click sends a claim or a make-up request, depending on its status.
 * The reminder push only raises ShowLevelRedPoint, which stays set until ClearRedPoint is called.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class 视图_每日签到 : BaseViewModel<视图_每日签到>
{
    private bool _showLevelRedPoint;
    private byte _checkinAmount;
    private byte _checkinCardAmount;
    private ICommand _milestone1Command;
    private ICommand _milestone2Command;

    private void OnEnable()
    {
        // Both listeners live only between OnEnable and OnDisable.
        NetworkFactory.AddSubEventListener(SubEventCode.福利_签到_奖励列表, 福利_签到_奖励列表);
        NetworkFactory.AddSubEventListener(SubEventCode.福利_等级礼包_玩家提醒, On等级礼包提醒);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_签到_奖励列表, 福利_签到_奖励列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_等级礼包_玩家提醒, On等级礼包提醒);
    }

    /// <summary>
    /// The payload is ignored, so any reminder push turns the red point on.
    /// </summary>
    private void On等级礼包提醒(ExitGames.Client.Photon.EventData response)
    {
        ShowLevelRedPoint = true;
    }

    public bool ShowLevelRedPoint
    {
        get => _showLevelRedPoint;
        set => SetProperty(ref _showLevelRedPoint, value);
    }

    public void ClearRedPoint()
    {
        ShowLevelRedPoint = false;
    }


    /// <summary>
    /// Key 1 holds the list of day entries and key 2 the check-in count; each entry carries day,
    /// status, prop type id and amount under keys 1 to 4.
    /// </summary>
    private void 福利_签到_奖励列表(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList itemList);
        GameUtils.TryReadDic(response.Parameters, 2, out byte checkinAmount);
        CheckinAmount = checkinAmount;

        // The list is cleared and rebuilt in full on each push, so the items follow the order of
        // the server's list.
        ViewModelList.Clear();

        foreach(Dictionary<byte, object> i in itemList)
        {
            GameUtils.TryReadDic(i, 1, out byte day);
            GameUtils.TryReadDic(i, 2, out DailyCheckinStatus status);
            GameUtils.TryReadDic(i, 3, out short propTypeId);
            GameUtils.TryReadDic(i, 4, out int amount);

            // propTypeId is read as a short and widened to int for the lookup.
            AddItem(propTypeId, amount, day, status);

        }
    }

    /// <summary>
    /// The milestone commands are created once here; until OnStart runs, the bound properties are
    /// null.
    /// </summary>
    protected override void OnStart()
    {
        Milestone1Command = new DelegateCommand(OnClickMilestone1);
        Milestone2Command = new DelegateCommand(OnClickMilestone2);
    }

    private void OnClickMilestone1()
    {
        // Sends the operation code alone, with no day or other parameter.
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_签到_里程碑1);
    }

    private void OnClickMilestone2()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_签到_里程碑2);
    }

    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_签到_奖励列表);
    }

    /// <summary>
    /// An entry whose prop type id has no match in the PropObject meta table is skipped silently,
    /// so the list can hold fewer items than the push had days.
    /// </summary>
    private void AddItem(int propTypeId, int amount, byte day, DailyCheckinStatus status)
    {
        // Check the prop type id validation
        PropObject meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
        if (meta == null)
        {
            return;
        }

        // meta is non-null at this point, which the constructor needs because it reads meta.Icon.
        var vm = new ItemViewModel(meta, amount, day, status);
        vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));

        ViewModelList.Add(vm);
    }


    private void OnClickItem(ItemViewModel vm)
    {
        UnityEngine.Debug.LogFormat("你点击了第{0}天", vm.Day);

        // Only 可领取 and 已漏签 send anything, each with the item's day; a click on any other status is
        // only logged.
        if (vm.Status == DailyCheckinStatus.可领取)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.福利_签到_领取, vm.Day);
        }
        else if (vm.Status == DailyCheckinStatus.已漏签)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.福利_签到_金条补签, vm.Day);
        }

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

    public byte CheckinAmount
    {
        get => _checkinAmount;
        set => SetProperty(ref _checkinAmount, value);
    }

    public byte CheckinCardAmount
    {
        get => _checkinCardAmount;
        set => SetProperty(ref _checkinCardAmount, value);
    }

    public ICommand Milestone1Command
    {
        get => _milestone1Command;
        set => SetProperty(ref _milestone1Command, value);
    }

    public ICommand Milestone2Command
    {
        get => _milestone2Command;
        set => SetProperty(ref _milestone2Command, value);
    }

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// One reward day: the static prop data, plus the day, amount and status from the push, and a
    /// click command that AddItem sets.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public PropObject Meta;   // 物品的静态数据

        private byte _day;
        private string _sprite; // 图标
        private int _amount; // 数量
        private DailyCheckinStatus _status;
        private ICommand _clickCommand;

        public ItemViewModel(PropObject meta, int amount, byte day, DailyCheckinStatus status)
        {
            // 读取静态数据
            Meta = meta;
            // The icon comes from the prop meta, so a null meta would throw here.
            Sprite = meta.Icon;
            // 读取玩家动态数据
            Amount = amount;
            Day = day;
            Status = status;
        }

        public byte Day
        {
            get => _day;
            set => SetProperty(ref _day, value, false);
        }

        /// <summary>
        /// 签到物品的图标
        /// </summary>
        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, false);
        }

        /// <summary>
        /// 签到物品的数量
        /// </summary>
        public int Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value, false);
        }

        public DailyCheckinStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value, false);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, false);
        }
    }
}
