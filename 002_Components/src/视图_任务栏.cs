/*
 * Keeps a list of task entries for a task bar, built from server sub-events and ordered so the
 * most recently touched entry sits on top. A refresh event either updates the entry with a
 * matching Id or creates a new one. Every path that touches an entry ends in SelectItem, which
 * selects it, re-stamps its Time, re-sorts the list and scrolls to the top once the frame ends.
 * Clicking an entry stores its Id in the static TrackingId and asks the server to auto-complete
 * it. Clicking the ground outside battle gives the tracked task up, and a five-second loop keeps
 * resending auto-complete while TrackingId equals 14. Listeners are added in OnEnable and removed
 * in OnDisable, so events arrive only while the component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Components.Battle.Scripts;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 视图_任务栏 : BaseViewModel<视图_任务栏>
{
    /// <summary>
    /// Id of the task the player last clicked, or 0 when none is tracked; it is static, so the
    /// click handler, the ground-click handler and the five-second loop all share it.
    /// </summary>
    public static int TrackingId;
    /// <summary>
    /// One bindable task entry; its Time stamp decides its place in the newest-first order of
    /// ItemList.
    /// </summary>
    public class ItemViewModel : BindableObject, GuideManager.IGuideTarget
    {
        public ICommand _clickCommand;
        public string ActivityName;
        public byte Id;
        public string _title;
        public string _content;
        public DateTime Time;
        ICommand _dropCommand;

        bool _canDrop;
        private bool _selected;

        RectTransform _rect;
        RectTransform _buttonRect;

        /// <summary>
        /// Time starts at the creation moment, but OnTaskBarAdd calls SelectItem right after adding
        /// the entry, and that overwrites it.
        /// </summary>
        public ItemViewModel(byte id, string title, string content, bool canDrop, string activityName)
        {
            Id = id;
            Title = title;
            Content = content;
            CanDrop = canDrop;
            ActivityName = activityName;
            DropCommand = new DelegateCommand(OnClickDropCommand);
            Time = DateTime.Now;
        }

        void Invoke()
        {
        }

        /// <summary>
        /// Only asks the server to withdraw this task; the entry leaves the list when the matching
        /// delete sub-event comes back.
        /// </summary>
        void OnClickDropCommand()
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.撤销任务, Id);
        }

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        public ICommand DropCommand
        {
            get { return _dropCommand; }
            set { SetProperty(ref _dropCommand, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public string Content
        {
            get { return _content; }
            set { SetProperty(ref _content, value); }
        }

        public bool CanDrop
        {
            get { return _canDrop; }
            set { SetProperty(ref _canDrop, value); }
        }

        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }

        /// <summary>
        /// Unlike the bound properties, Rect and ButtonRect store the value without raising a
        /// change notification.
        /// </summary>
        public RectTransform Rect
        {
            get { return _rect; }
            set { _rect = value; }
        }

        public RectTransform ButtonRect
        {
            get { return _buttonRect; }
            set { _buttonRect = value; }
        }
    }

    bool _showLeft;

    bool _showRight;

    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();

    bool _newTeamMemberAlert;

    public ScrollRect ScrollRect;

    public bool ShowLeft
    {
        get { return _showLeft; }
        set { SetProperty(ref _showLeft, value); }
    }

    public bool ShowRight
    {
        get { return _showRight; }
        set { SetProperty(ref _showRight, value); }
    }

    public bool NewTeamMemberAlert
    {
        get { return _newTeamMemberAlert; }
        set { SetProperty(ref _newTeamMemberAlert, value); }
    }

    /// <summary>
    /// Sets the bound alert flag, which stays set until NewTeamMemberAlert_Onclick clears it.
    /// </summary>
    void Alert_新队员申请(EventData response)
    {
        NewTeamMemberAlert = true;
    }

    public void NewTeamMemberAlert_Onclick()
    {
        NewTeamMemberAlert = false;
    }

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.刷新任务栏, OnTaskBarAdd);
        NetworkFactory.AddSubEventListener(SubEventCode.撤销任务, OnTaskBarDelete);
        NetworkFactory.AddSubEventListener(SubEventCode.新队员通知, Alert_新队员申请);
        PlayerInputController.OnClickGroundAction += OnClickGround;
    }


    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.刷新任务栏, OnTaskBarAdd);
        NetworkFactory.RemoveSubEventListener(SubEventCode.撤销任务, OnTaskBarDelete);
        NetworkFactory.RemoveSubEventListener(SubEventCode.新队员通知, Alert_新队员申请);
        PlayerInputController.OnClickGroundAction -= OnClickGround;
    }

    /// <summary>
    /// Does nothing while a battle is active. Otherwise it drops tracking, and it sends the give-up
    /// request only when a task was actually tracked.
    /// </summary>
    private void OnClickGround(Vector3 arg1, List<GameObject> arg2)
    {
        if (BattleManager.IsBattleActive)
        {
            return;
        }

        if (TrackingId > 0)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.放弃任务);
        }

        TrackingId = 0;
    }

    /// <summary>
    /// Key 1 is read as a byte Id. A refresh for an Id already in the list replaces only Title,
    /// Content and Time, so CanDrop and ActivityName keep their first values, and the state read
    /// from key 2 is not used.
    /// </summary>
    void OnTaskBarAdd(EventData data)
    {
        var p = data.Parameters;
        p.TryReadDic(1, out byte id);
        p.TryReadDic(2, out byte state);
        p.TryReadDic(3, out string title);
        p.TryReadDic(4, out string content);
        p.TryReadDic(5, out bool canDrop);
        p.TryReadDic(6, out string activityName);

        ItemViewModel vm = ItemList.FirstOrDefault(item => item.Id == id);
        if (vm != null)
        {
            vm.Title = title;
            vm.Content = content;
            vm.Time = DateTime.Now;
        }
        else
        {
            vm = new ItemViewModel(id, title, content, canDrop, activityName);
            // The lambda captures this entry, so each click tracks and auto-completes the entry it
            // belongs to.
            vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));
            ItemList.Add(vm);
        }

        SelectItem(vm);
    }

    /// <summary>
    /// Stores the tracking Id before asking the server to auto-complete the entry, then moves the
    /// entry to the top.
    /// </summary>
    void OnClickItem(ItemViewModel vm)
    {
        TrackingId = vm.Id;
        NetworkFactory.SendOperationEvent(OperationEventCode.自动完成任务, vm.Id);
        SelectItem(vm);
    }

    /// <summary>
    /// Clears every flag before setting the target's flag, so at most one entry is selected at a
    /// time.
    /// </summary>
    void SelectItem(ItemViewModel vm)
    {
        foreach (var item in ItemList)
        {
            item.Selected = false;
        }


        vm.Selected = true;
        vm.Time = DateTime.Now;

        // Sorts by Time, descending. The entry stamped just above is the latest, so it lands
        // first, and an entry stamped earlier always follows one stamped later.
        ItemList.Sort((x, y) =>
        {
            return y.Time.CompareTo(x.Time);
        });

        // Starts the coroutine on the singleton Instance instead of this object.
        Instance.StartCoroutine(Instance.ScrollUp());
    }

    /// <summary>
    /// Waits for the end of the frame so the re-sorted layout is built before the scroll moves; a
    /// normalized vertical position of 1 is the top of the ScrollRect.
    /// </summary>
    IEnumerator ScrollUp()
    {
        yield return new WaitForEndOfFrame();
        ScrollRect.verticalNormalizedPosition = 1f;
    }

    /// <summary>
    /// Reads the Id as an int, which compares with each byte Id by widening. A missing key or an
    /// unknown Id leaves the list unchanged.
    /// </summary>
    void OnTaskBarDelete(EventData data)
    {
        var p = data.Parameters;

        if (!p.TryReadDic(1, out int id))
        {
            return;
        }

        var vm = ItemList.FirstOrDefault(item => item.Id == id);

        if (vm != null)
        {
            ItemList.Remove(vm);
        }
    }

    protected override void OnStart()
    {
        StartCoroutine(长坂坡自动点击());
    }

    /// <summary>
    /// This loop never ends on its own. Every five seconds, unless a battle is active, it shows a
    /// bubble message and resends auto-complete for task 14 while TrackingId holds 14; for any
    /// other value it just waits again.
    /// </summary>
    IEnumerator 长坂坡自动点击()
    {
        while (true)
        {
            yield return new WaitForSeconds(5);

            if (BattleManager.IsBattleActive)
            {
                continue;
            }

            if (TrackingId == 14)
            {
                视图_冒泡消息.ShowMessage("长坂坡自动点击辅助中");
                NetworkFactory.SendOperationEvent(OperationEventCode.自动完成任务, (byte)14);
            }
        }
    }

    protected override void OnShowStart()
    {
        StartCoroutine(ScrollUp());
    }

    protected override void OnShowFinished()
    {
        ShowRight = true;
        ShowLeft = false;
    }

    /// <summary>
    /// Hands the ScrollRect and the first entry whose ActivityName equals GuideManager.RelatedInfo
    /// to the guide callback; nothing happens when no entry matches.
    /// </summary>
    public void 处理新手指引()
    {
        var vm = ItemList.FirstOrDefault(p => p.ActivityName == GuideManager.RelatedInfo);
        if (vm != null)
        {
            GuideManager.Instance.On新手指引_Callback(ScrollRect, vm);
        }
    }

    protected override void OnHideStart()
    {
    }

    /// <summary>
    /// After each show or hide finishes, ShowLeft and ShowRight hold opposite values.
    /// </summary>
    protected override void OnHideFinished()
    {
        ShowRight = false;
        ShowLeft = true;
    }
}
