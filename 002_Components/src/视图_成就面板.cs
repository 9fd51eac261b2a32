/*
 * Shows the player's achievement list and score. Showing the view requests the recent
 * achievements, and the reply clears ItemList and rebuilds it with one bindable row per entry.
 * Later events change the score, overwrite the row that has the same achievement type, or remove
 * the row with a given id. Each row's commands capture that row and send its current Id for a
 * detail query or a reward claim. Listeners are active only between OnEnable and OnDisable.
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

public class 视图_成就面板 : BaseViewModel<视图_成就面板>
{
    /// <summary>
    /// Backing for Score, written both by the list reply and by the score event; whichever arrives
    /// last sets the value.
    /// </summary>
    private int _score;
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.成就_最近成就, this.On成就_最近成就);
        NetworkFactory.AddSubEventListener(SubEventCode.成就_删除, this.On成就_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.成就_添加, this.On成就_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.成就_更新积分, this.On成就_更新积分);
    }

    private void On成就_更新积分(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out int score);
        this.Score = score;
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.成就_最近成就, this.On成就_最近成就);
        NetworkFactory.RemoveSubEventListener(SubEventCode.成就_删除, this.On成就_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.成就_添加, this.On成就_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.成就_更新积分, this.On成就_更新积分);
    }

    /// <summary>
    /// Reads six keys into a contract but adds no row. It finds the first row whose Type equals the
    /// new type and overwrites that row through Setup, and nothing changes if no row matches. The
    /// row keeps its commands, which read vm.Id when run, so they then act on the new id.
    /// </summary>
    private void On成就_添加(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out int id);
        GameUtils.TryReadDic(response.Parameters, 2, out string desc);
        GameUtils.TryReadDic(response.Parameters, 3, out int myAmount);
        GameUtils.TryReadDic(response.Parameters, 4, out int targetAmount);
        GameUtils.TryReadDic(response.Parameters, 5, out bool received);
        GameUtils.TryReadDic(response.Parameters, 6, out byte achType);
        var e = new AchievementItemContract { Id = id, Desc = desc, MyAmount = myAmount, TargetAmount = targetAmount, IsReceived = received, Type = achType };
        var found = this.ItemList.FirstOrDefault(p => (int)p.Type == e.Type);
        found?.Setup(e);
    }

    /// <summary>
    /// Removes the first row with a matching Id; an unknown id is ignored.
    /// </summary>
    private void On成就_删除(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out int id);
        var m = this.ItemList.FirstOrDefault(p => p.Id == id);
        if (m != null)
        {
            this.ItemList.Remove(m);
        }
    }

    /// <summary>
    /// Key 1 holds the entry list and key 2 the score. The log reads data.Count, so key 1 is
    /// expected to hold a list.
    /// </summary>
    private void On成就_最近成就(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList data);
        GameUtils.TryReadDic(response.Parameters, 2, out int score);
        this.Score = score;
        Debug.LogFormat("------------ On成就_最近成就 {0},{1}", data.Count, score);
        this.ItemList.Clear();
        foreach (Dictionary<byte, object> item in data)
        {
            var itemContract = new AchievementItemContract();
            NetworkDataContract<AchievementItemContract>.Deserialize(item, itemContract);
            var vm = new ItemViewModel();
            // Each lambda captures vm and reads its Id only when invoked, so Setup can run after
            // the commands are attached.
            vm.CheckCommand = new DelegateCommand(() => this.OnClickCheckCommand(vm));
            vm.MoreCommand = new DelegateCommand(() => this.OnMoreCommand(vm));
            vm.ReceiveCommand = new DelegateCommand(() => this.OnReceiveCommand(vm));
            vm.Setup(itemContract);
            this.ItemList.Add(vm);
        }
    }

    private void OnReceiveCommand(ItemViewModel vm)
    {
        Debug.LogFormat("OnReceiveCommand " + vm.Id);
        NetworkFactory.SendOperationEvent(OperationEventCode.成就_领取, vm.Id);
    }

    /// <summary>
    /// Only logs; no request is sent.
    /// </summary>
    private void OnMoreCommand(ItemViewModel vm)
    {
        Debug.LogFormat("OnMoreCommand " + vm.Id);
    }

    private void OnClickCheckCommand(ItemViewModel vm)
    {
        Debug.LogFormat("OnClickCheckCommand " + vm.Id);
        NetworkFactory.SendOperationEvent(OperationEventCode.成就_查询详情, vm.Id);
    }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.成就_最近成就);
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

    public int Score
    {
        get { return this._score; }
        set { SetProperty(ref this._score, value); }
    }

    public ObservableList<ItemViewModel> ItemList { get; set; }
    = new ObservableList<ItemViewModel>();

    public class ItemViewModel : BindableObject
    {
        /// <summary>
        /// Id and Type are plain fields without change notification, so bindings are not told when
        /// Setup changes them.
        /// </summary>
        public int Id;

        public AchievementType Type;

        private string _desc;

        public string Desc
        {
            get { return this._desc; }
            set { this.SetProperty(ref this._desc, value); }
        }

        private int _myAmount;

        public int MyAmount
        {
            get { return this._myAmount; }
            set { this.SetProperty(ref this._myAmount, value); }
        }

        private int _targetAmount;

        public int TargetAmount
        {
            get { return this._targetAmount; }
            set { this.SetProperty(ref this._targetAmount, value); }
        }

        private Color _color;

        public Color Color
        {
            get { return this._color; }
            set { this.SetProperty(ref this._color, value); }
        }
        private bool _received;

        public bool Received
        {
            get { return this._received; }
            set { this.SetProperty(ref this._received, value); }
        }
        private bool _achieved;

        public bool Achieved
        {
            get { return this._achieved; }
            set { this.SetProperty(ref this._achieved, value); }
        }

        private ICommand _moreCommand;

        public ICommand MoreCommand
        {
            get { return this._moreCommand; }
            set { this.SetProperty(ref this._moreCommand, value); }
        }

        private ICommand _checkCommand;

        public ICommand CheckCommand
        {
            get { return this._checkCommand; }
            set { this.SetProperty(ref this._checkCommand, value); }
        }

        private ICommand _receiveCommand;

        public ICommand ReceiveCommand
        {
            get { return this._receiveCommand; }
            set { this.SetProperty(ref this._receiveCommand, value); }
        }

        public void Setup(AchievementItemContract c)
        {
            this.Id = c.Id;
            this.Desc = c.Desc;
            this.MyAmount = c.MyAmount;
            this.TargetAmount = c.TargetAmount;
            // MyAmount 5 with TargetAmount 10 stays red, while 10 of 10 or 12 of 10 is achieved
            // and green. A TargetAmount of 0 counts as achieved whenever MyAmount is 0 or more.
            this.Achieved = this.MyAmount >= this.TargetAmount;
            this.Color = Color.red;
            if (this.Achieved)
            {
                this.Color = Color.green;
            }
            this.Received = c.IsReceived;
            // The contract's byte type is cast here, and On成就_添加 matches rows by this value.
            this.Type = (AchievementType)c.Type;
        }
    }
}
