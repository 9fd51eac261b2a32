/*
 * Holds the bindable state for a panel filled from one server reply and lets the player send claim
 * and buy requests. OnStart creates ReceiveCommand. While the component is enabled it listens for
 * the 福利_月卡状态 sub-event. OnShowStart sets PlayerId and ShowPanel, then sends two requests. The
 * reply to the second request comes back through On福利_月卡状态, which copies the scalar fields and
 * rebuilds MonthItemList. Item rows are highlighted by comparing each row's id with the reply's
 * stage.
 */
using System.Collections.Generic;
using Peppermint.DataBinding;
using UnityEngine;
using ExitGames.Client.Photon;
using Hope.Common.Code;

public class 视图_超级月卡 : BaseViewModel<视图_超级月卡>
{
    private int _playerId;

    public int PlayerId
    {
        get { return _playerId; }
        set { SetProperty(ref _playerId, value); }
    }

    private bool _isActive;

    public bool IsActive
    {
        get { return _isActive; }
        set { SetProperty(ref _isActive, value); }
    }

    private bool _isReceived;

    public bool IsReceived
    {
        get { return _isReceived; }
        set { SetProperty(ref _isReceived, value); }
    }

    private string _expireAt;

    public string ExpireAt
    {
        get { return _expireAt; }
        set { SetProperty(ref _expireAt, value); }
    }

    private bool _showPanel;

    public bool ShowPanel
    {
        get { return _showPanel; }
        set { SetProperty(ref _showPanel, value); }
    }
    
    private byte _stage;
    public byte Stage
    {
        get { return _stage; }
        set { SetProperty(ref _stage, value); }
    }

    private int _score;
    public int Score
    {
        get { return _score; }
        set { SetProperty(ref _score, value); }
    }

    /// <summary>
    /// Bound to the claim button; it stays null until OnStart assigns a DelegateCommand that runs
    /// OnReceiveCommand.
    /// </summary>
    private ICommand _receiveCommand;

    public ICommand ReceiveCommand
    {
        get { return _receiveCommand; }
        set { SetProperty(ref _receiveCommand, value); }
    }


    public ObservableList<MonthItemViewModel> MonthItemList { get; set; } = new ObservableList<MonthItemViewModel>();

    private void OnEnable()
    {
        // The handler is registered only while enabled and removed in OnDisable, so replies that
        // arrive while the component is disabled do not touch these properties.
        NetworkFactory.AddSubEventListener(SubEventCode.福利_月卡状态, On福利_月卡状态);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_月卡状态, On福利_月卡状态);
    }

    private void On福利_月卡状态(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out byte stage);
        GameUtils.TryReadDic(response.Parameters, 2, out int score);
        GameUtils.TryReadDic(response.Parameters, 3, out System.DateTime expire_at);
        GameUtils.TryReadDic(response.Parameters, 4, out bool is_active);
        GameUtils.TryReadDic(response.Parameters, 5, out bool is_received);
        GameUtils.TryReadDic(response.Parameters, 6, out System.Collections.IList args);
        // args.Count is read before the loop, so the logged count is the number of rows that reply
        // carried.
        UnityEngine.Debug.LogFormat("On福利_月卡状态 {0},{1}", stage, args.Count);
        this.Stage = stage;
        this.Score = score;
        this.IsActive = is_active;
        this.IsReceived = is_received;
        // The date is stored as text with four-digit year, zero-padded month and day, separated by
        // dashes.
        this.ExpireAt = expire_at.ToString("yyyy-MM-dd");
        // Clearing first makes each reply replace the row list instead of appending to rows from
        // an earlier reply.
        this.MonthItemList.Clear();
        // Each element is cast to Dictionary<byte, object>; an element of any other type throws
        // InvalidCastException.
        foreach (System.Collections.Generic.Dictionary<byte, object> parameter in args)
        {
            var vm = new MonthItemViewModel();
            GameUtils.TryReadDic(parameter, 1, out byte id);
            GameUtils.TryReadDic(parameter, 2, out string name);
            GameUtils.TryReadDic(parameter, 3, out string desc);
            GameUtils.TryReadDic(parameter, 4, out int parameter_4);
            // The row whose id equals the reply's stage is green and every other row is white,
            // e.g. stage 2 turns only the row with id 2 green.
            vm.Color = (id == stage) ? Color.green : Color.white;
            vm.Id = id;
            vm.Name = name;
            vm.Desc = desc;
            vm.Score = parameter_4;
            this.MonthItemList.Add(vm);
        }
    }

    private void OnReceiveCommand()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.月卡领取); // 领取福利
    }

    public void 购买月卡(string sn)
    {
        // Sends the purchase operation with no arguments; sn is not passed on.
        NetworkFactory.SendOperationEvent(OperationEventCode.月卡购买);
    }


    protected override void OnStart()
    {
        this.ReceiveCommand = new DelegateCommand(OnReceiveCommand);
    }

    protected override void OnShowStart()
    {
        this.PlayerId = HeroManager.PlayerId;
        // The panel is shown only when the local channel type is 官网; every other channel hides it.
        if (GameManager.Instance.LocalSettings.ChannelType == ChannelType.官网)
        {
            this.ShowPanel = true;
        }
        else
        {
            this.ShowPanel = false;
        }
        // Both requests go out on each show, and the state reply is handled by the listener added
        // in OnEnable.
        NetworkFactory.SendOperationEvent(OperationEventCode.月卡页面);
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_月卡状态);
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
    /// One row of MonthItemList. Id is a plain field without change notification, while the other
    /// members raise it through SetProperty.
    /// </summary>
    public class MonthItemViewModel : BindableObject
    {
        public int Id;

        private string _name;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private string _desc;

        public string Desc
        {
            get { return _desc; }
            set { SetProperty(ref _desc, value); }
        }

        private int _score;

        public int Score
        {
            get { return _score; }
            set { SetProperty(ref _score, value); }
        }

        private Color _color;

        public Color Color
        {
            get { return _color; }
            set { SetProperty(ref _color, value); }
        }
    }
}
