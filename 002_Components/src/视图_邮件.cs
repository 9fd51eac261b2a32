/*
 * Drives a mail panel: a list of mail headers, a detail pane for the selected mail, its attachment
 * items, and total and unread counters. OnShowStart requests the list, and its reply rebuilds
 * ViewModelList and both counters. Clicking a row marks it selected, copies its cached fields into
 * the detail properties and requests the content. The content reply fills Content, the attachments
 * and the battle id, and marks the mail read. Receive and delete commands act on _selectedVm, and
 * the view changes only when the matching confirmation event arrives through the listeners
 * registered in OnEnable. Attachment rows open 视图_道具静态详情.Show for their item.
 */
using Hope.Common.Code;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Peppermint.DataBinding;
using DateTime = System.DateTime;
using MongoDB.Bson;
using ExitGames.Client.Photon;
using Hope.Common.Model;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;

public class 视图_邮件 : BaseViewModel<视图_邮件>
{
    public class ItemViewModel : BindableObject
    {
        /// <summary>
        /// Key compared against the ids carried by every server reply to find the matching row.
        /// </summary>
        public ObjectId Id;

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value, nameof(Title));
        }

        private string _content;

        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value, nameof(Content));
        }

        private bool _isReceived;

        public bool IsReceived
        {
            get => _isReceived;
            set => SetProperty(ref _isReceived, value, nameof(IsReceived));
        }

        private bool _isRead;

        public bool IsRead
        {
            get => _isRead;
            set => SetProperty(ref _isRead, value, nameof(IsRead));
        }

        private bool _selected;


        /// <summary>
        /// OnClickItem clears this on every row before setting it on the clicked one, so one row at
        /// a time is true.
        /// </summary>
        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value, nameof(Selected));
        }
       

        private DateTime _createdAt;

        public DateTime CreatedAt
        {
            get => _createdAt;
            set => SetProperty(ref _createdAt, value, nameof(CreatedAt));
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, nameof(ClickCommand));
        }

        public ItemViewModel(ObjectId id, string title, string content, DateTime createdAt, bool isRead, bool isReceived)
        {
            Id = id;
            Title = title;
            Content = content;
            CreatedAt = createdAt;
            IsRead = isRead;
            IsReceived = isReceived;
        }

    }

    /// <summary>
    /// Set by OnClickItem and read by the receive and delete commands and the receive confirmation;
    /// while null those commands send nothing.
    /// </summary>
    private ItemViewModel _selectedVm;
    /// <summary>
    /// Filled by the content reply; ObjectId.Empty means the open mail has no battle and 观战战斗录像
    /// does nothing.
    /// </summary>
    private ObjectId _battleId;

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    public ObservableList<PropItemViewModel> PropList { get; set; } = new ObservableList<PropItemViewModel>();
   
    /// <summary>
    /// Sends MailTest with no parameters; the reply is handled by 邮件_添加邮件.
    /// </summary>
    public void 测试添加()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.MailTest, new object[0]);
    }

    /// <summary>
    /// Each handler here is matched by the same delegate in OnDisable, which unsubscribes it when
    /// the component is disabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.MailList, 邮件_邮件列表);
        NetworkFactory.AddSubEventListener(SubEventCode.MailDelete, 邮件_删除邮件);
        NetworkFactory.AddSubEventListener(SubEventCode.MailReceive, 邮件_领取道具);
        NetworkFactory.AddSubEventListener(SubEventCode.MailContent, 邮件_读取邮件);
        //测试
        NetworkFactory.AddSubEventListener(SubEventCode.MailTest, 邮件_添加邮件);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.MailList, 邮件_邮件列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.MailDelete, 邮件_删除邮件);
        NetworkFactory.RemoveSubEventListener(SubEventCode.MailReceive, 邮件_领取道具);
        NetworkFactory.RemoveSubEventListener(SubEventCode.MailContent, 邮件_读取邮件);
    }

    /// <summary>
    /// Reads id, title and time from keys 1 to 3 and appends the mail as unread and not received,
    /// so both counters rise locally, e.g. 5 total and 2 unread become 6 and 3.
    /// </summary>
    private void 邮件_添加邮件(EventData response)
    {
        response.Parameters.TryReadDic(1,out ObjectId id);
        response.Parameters.TryReadDic(2, out string title);
        response.Parameters.TryReadDic(3, out DateTime created_at);
        AddOne(id, title, created_at, false, false);
        TotalAmount++;
        UnreadAmount++;
    }

    /// <summary>
    /// Content reply for one mail: key 1 id, 2 text, 3 attachment list, 4 received flag, 5 battle
    /// id.
    /// </summary>
    private void 邮件_读取邮件(EventData response)
    {
        response.Parameters.TryReadDic(1, out ObjectId id);
        response.Parameters.TryReadDic(2, out string content);
        response.Parameters.TryReadDic(3, out IList propItemList);
        response.Parameters.TryReadDic(4, out bool is_received);
        response.Parameters.TryReadDic(5, out ObjectId battle_id);
        UnityEngine.Debug.LogFormat("读取邮件 " + _battleId.ToString());
        _battleId = battle_id;
        HasBattle = _battleId != ObjectId.Empty;
        // If the id is not in the list, the row and Content stay unchanged, but the battle,
        // attachment and received state below are still replaced.
        ItemViewModel vm = ViewModelList.FirstOrDefault(p => p.Id == id);
        if(vm != null)
        {
            // UnreadAmount drops only on the first read, so reopening a read mail does not count
            // it twice.
            if(vm.IsRead == false)
            {
                vm.IsRead = true;
                UnreadAmount--;
            }
            // Cached on the row so a later click shows the text immediately, before the next
            // content reply arrives.
            vm.Content = content;
            Content = content;
        }   
        HasProp = false;
        PropList.Clear();
        // Set before the loop because AddPropItem copies it into every attachment row.
        IsReceived = is_received;
        // Each element is cast to IntIntItem, giving the attachment's item id and amount.
        foreach (IntIntItem item in propItemList)
        {
            AddPropItem(item.Id,item.V,IsReceived);
        }
        if(PropList.Count > 0)
        {
            HasProp = true;
        }
        else
        {
            HasProp = false;
        }
    }

    /// <summary>
    /// Only with a non-empty battle id: requests the battle and loads the graph node "好友" with
    /// "default".
    /// </summary>
    public void 观战战斗录像()
    {
        if (_battleId != ObjectId.Empty)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.WatchBattle, new object[] { _battleId });
            GraphNodeLoader.LoadNode("好友", "default");
        }
    }

    /// <summary>
    /// Copies the open mail's Content to the system clipboard and shows a bubble message.
    /// </summary>
    public void 复制邮件内容()
    {
        UnityEngine.GUIUtility.systemCopyBuffer = Content;
        视图_冒泡消息.ShowMessage("复制成功");
    }

    /// <summary>
    /// The confirmation carries only the mail id in key 1; the attachment list is not re-read.
    /// </summary>
    private void 邮件_领取道具(EventData response)
    {
        UnityEngine.Debug.LogFormat("成功领取道具");
        response.Parameters.TryReadDic(1, out ObjectId id);
        // The list entry is flagged. When it is the open mail, the detail panel's IsReceived and
        // the attachment flags are flagged as well.
        ItemViewModel vm = ViewModelList.FirstOrDefault(p => p.Id == id);
        if (vm != null)
        {
            vm.IsReceived = true;
            if (vm == _selectedVm)
            {
                IsReceived = true;
                foreach (PropItemViewModel prop in PropList)
                {
                    prop.IsReceived = true;
                }
            }
        }
    }

    /// <summary>
    /// An unknown id is ignored; otherwise the row is removed, TotalAmount drops by one and the
    /// detail pane closes.
    /// </summary>
    private void 邮件_删除邮件(EventData response)
    {
        UnityEngine.Debug.LogFormat("成功邮件_删除邮件");
        response.Parameters.TryReadDic(1, out ObjectId id);
        ItemViewModel vm = ViewModelList.FirstOrDefault(p => p.Id == id);
        if(vm != null)
        {
            ViewModelList.Remove(vm);
            ShowDetail = false;
            TotalAmount--;
        }
    }

    /// <summary>
    /// The list is cleared first, so each reply replaces the rows rather than appending; a missing
    /// or null key 1 yields an empty list.
    /// </summary>
    private void 邮件_邮件列表(EventData response)
    {
        ViewModelList.Clear();
        ShowDetail = false;
        if (!response.Parameters.TryReadDic(1, out IList mailList) || mailList == null)
            mailList = new List<object>();
        // The counters come from keys 2 and 3 of the reply, not from the number of rows added.
        response.Parameters.TryReadDic(2, out int totalAmount);
        response.Parameters.TryReadDic(3, out int unreadAmount);
        // Each element must be a Dictionary<byte, object>; only keys 0, 2, 5, 6 and 7 are read.
        foreach (Dictionary<byte, object> item in mailList)
        {
            item.TryReadDic(0,out ObjectId id);
            item.TryReadDic(2, out string title);
            item.TryReadDic(7, out DateTime created_at);
            item.TryReadDic(5, out bool is_read);
            item.TryReadDic(6, out bool is_received);
            AddOne(id,title,created_at, is_read, is_received);
        }
        TotalAmount = totalAmount;
        UnreadAmount = unreadAmount;
    }

    /// <summary>
    /// Content starts empty and is filled only when a content reply for this id arrives; the click
    /// lambda captures this row.
    /// </summary>
    private void AddOne(ObjectId id, string title, DateTime createdAt, bool isRead, bool isReceived)
    {
        ItemViewModel vm = new ItemViewModel(id, title, "", createdAt, isRead, isReceived);
        vm.ClickCommand = new DelegateCommand(() =>
        {
            OnClickItem(vm);
        });
        ViewModelList.Add(vm);
    }

    /// <summary>
    /// The detail fields are copied from the row's cache, so Content may be empty on a first open
    /// until the MailContent reply fills it.
    /// </summary>
    private void OnClickItem(ItemViewModel vm)
    {
        foreach(ItemViewModel item in ViewModelList)
        {
            item.Selected = false;
        }
        vm.Selected = true;
        _selectedVm = vm;
        Title = vm.Title;
        Content = vm.Content;
        IsRead = vm.IsRead;
        IsReceived = vm.IsReceived;
        CreatedAt = vm.CreatedAt;
        ShowDetail = true;
        NetworkFactory.SendOperationEvent(OperationEventCode.MailContent, new object[] { vm.Id });
    }

    private bool _showQqGroup;
    private string _title;
    private string _content;
    private bool _hasBattle;
    private bool _isReceived;
    private bool _isRead;
    private DateTime _createdAt;
    private bool _hasProp;
    private ICommand _receiveCommand;
    private ICommand _deleteCommand;
    private ICommand _deleteUnreadCommand;
    private ICommand _receiveAllCommand;
    private bool _showDetail;
    private int _totalAmount;
    private int _unreadAmount;

    /// <summary>
    /// Creates the four commands that the bound buttons invoke.
    /// </summary>
    protected override void OnStart()
    {
        ReceiveCommand = new DelegateCommand(OnClickReceiveCommand);
        DeleteCommand = new DelegateCommand(OnClickDeleteCommand);
        ReceiveAllCommand = new DelegateCommand(OnClickReceiveAllCommand);
        DeleteUnreadCommand = new DelegateCommand(OnClickDeleteUnreadCommand);
    }

    /// <summary>
    /// Sends no parameters and changes nothing locally; the list changes only through later server
    /// events.
    /// </summary>
    private void OnClickDeleteUnreadCommand()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.MailDeleteUnread, new object[0]);
    }

    private void OnClickReceiveAllCommand()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.MailReceiveAll, new object[0]);
    }

    /// <summary>
    /// Nothing is sent until a row has been clicked.
    /// </summary>
    private void OnClickDeleteCommand()
    {
        if (_selectedVm != null)
        {
            UnityEngine.Debug.LogFormat("发送 邮件_删除邮件 " + _selectedVm.Id.ToString());
            NetworkFactory.SendOperationEvent(OperationEventCode.MailDelete, new object[] { _selectedVm.Id });
        }
    }

    private void OnClickReceiveCommand()
    {
        if (_selectedVm != null)
        {
            UnityEngine.Debug.LogFormat("发送 邮件_领取道具 " + _selectedVm.Id.ToString());
            NetworkFactory.SendOperationEvent(OperationEventCode.MailReceive, new object[] { _selectedVm.Id });
        }
    }

    /// <summary>
    /// Requests the list on every show; ShowQqGroup is true from level 70 up, so level 69 hides it
    /// and 70 shows it.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.MailList, new object[0]);
        if (视图_HUD.Instance.PlayerLevel >= 70)
        {
            ShowQqGroup = true;
        }
        else
        {
            ShowQqGroup = false;
        }
    }

    /// <summary>
    /// Ids with no PropObject record are skipped after the log line, so PropList can have fewer
    /// rows than the reply listed.
    /// </summary>
    private void AddPropItem(int propTypeId, int amount, bool isReceived)
    {
        UnityEngine.Debug.LogFormat("------ AddPropItem = " + propTypeId.ToString());
        PropObject meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
        if(meta == null)
        {
            return;
        }
        PropItemViewModel vm = new PropItemViewModel();
        vm.Sprite = meta.Icon;
        vm.Amount = amount;
        vm.IsReceived = isReceived;
        vm.ClickCommand = new DelegateCommand(()=> {
            // Opens the static item detail panel for the attachment's definition.
            视图_道具静态详情.Show(meta);
        });
        PropList.Add(vm);
        UnityEngine.Debug.LogFormat("------ meta.Icon = " + meta.Icon);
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

    public bool ShowQqGroup
    {
        get => _showQqGroup;
        set => SetProperty(ref _showQqGroup, value, nameof(ShowQqGroup));
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value, nameof(Title));
    }

    public string Content
    {
        get => _content;
        set => SetProperty(ref _content, value, nameof(Content));
    }

    public bool HasBattle
    {
        get => _hasBattle;
        set => SetProperty(ref _hasBattle, value, nameof(HasBattle));
    }

    public bool IsReceived
    {
        get => _isReceived;
        set => SetProperty(ref _isReceived, value, nameof(IsReceived));
    }

    public bool IsRead
    {
        get => _isRead;
        set => SetProperty(ref _isRead, value, nameof(IsRead));
    }

    public DateTime CreatedAt
    {
        get => _createdAt;
        set => SetProperty(ref _createdAt, value, nameof(CreatedAt));
    }

    public bool HasProp
    {
        get => _hasProp;
        set => SetProperty(ref _hasProp, value, nameof(HasProp));
    }

    public ICommand ReceiveCommand
    {
        get => _receiveCommand;
        set => SetProperty(ref _receiveCommand, value, nameof(ReceiveCommand));
    }

    public ICommand DeleteCommand
    {
        get => _deleteCommand;
        set => SetProperty(ref _deleteCommand, value, nameof(DeleteCommand));
    }

    public ICommand DeleteUnreadCommand
    {
        get => _deleteUnreadCommand;
        set => SetProperty(ref _deleteUnreadCommand, value, nameof(DeleteUnreadCommand));
    }

    public ICommand ReceiveAllCommand
    {
        get => _receiveAllCommand;
        set => SetProperty(ref _receiveAllCommand, value, nameof(ReceiveAllCommand));
    }

    public bool ShowDetail
    {
        get => _showDetail;
        set => SetProperty(ref _showDetail, value, nameof(ShowDetail));
    }

    /// <summary>
    /// Set from the list reply and then adjusted locally by the add, read and delete handlers.
    /// </summary>
    public int TotalAmount
    {
        get => _totalAmount;
        set => SetProperty(ref _totalAmount, value, nameof(TotalAmount));
    }

    public int UnreadAmount
    {
        get => _unreadAmount;
        set => SetProperty(ref _unreadAmount, value, nameof(UnreadAmount));
    }
    /// <summary>
    /// One attachment row; IsReceived is set by 邮件_领取道具 when the open mail's receipt is confirmed.
    /// </summary>
    public class PropItemViewModel : BindableObject
    {
        private string _sprite;
        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, nameof(Sprite));
        }

        private int _amount;

        public int Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value, nameof(Amount));
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, nameof(ClickCommand));
        }

        private bool _isReceived;
        public bool IsReceived
        {
            get => _isReceived;
            set => SetProperty(ref _isReceived, value, nameof(IsReceived));
        }
    }
}
