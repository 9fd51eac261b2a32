/*
 * Drives the friends panel. While enabled it listens for friend and mail server events, keeps one
 * ItemViewModel per friend id in ViewModelList, and keeps each friend's chat history in that
 * item's ChatList. Showing the panel requests the friend list, and the reply fills or updates
 * items through SetupNewFriend and AddFriend before the totals are recounted. Clicking an item
 * makes it SelectedViewModel, publishes it as the "ActiveChatViewModel" binding source and fetches
 * its history once. HasNew is recomputed from HasNewCandidate and every item's HasUnread whenever
 * those flags change.
 */
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

using ExitGames.Client.Photon;
using Peppermint.DataBinding;
using MongoDB.Bson;


public class 视图_好友 : BaseViewModel<视图_好友>
{
    #region Bindings
    private int _totalFriends;

    private int _onlineFriends;

    private bool _hasNew;

    private bool _mailAlert;

    private ICommand _clickAlertCommand;

    private bool _hasNewCandidate;
    /// <summary>
    /// Friend entries keyed by Id. SetupNewFriend appends only when no entry with the same id
    /// exists, so each id appears at most once as long as items are added through it.
    /// </summary>
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    public int TotalFriends
    {
        get { return _totalFriends; }
        set { SetProperty(ref _totalFriends, value); }
    }

    public int OnlineFriends
    {
        get { return _onlineFriends; }
        set { SetProperty(ref _onlineFriends, value); }
    }

    public bool HasNew
    {
        get { return _hasNew; }
        set { SetProperty(ref _hasNew, value); }
    }

    public bool MailAlert
    {
        get { return _mailAlert; }
        set { SetProperty(ref _mailAlert, value); }
    }

    public ICommand ClickAlertCommand
    {
        get { return _clickAlertCommand; }
        set { SetProperty(ref _clickAlertCommand, value); }
    }

    public bool HasNewCandidate
    {
        get { return _hasNewCandidate; }
        set
        {
            SetProperty(ref _hasNewCandidate, value);
            // Recomputes HasNew on every set, even when SetProperty saw no change, so the badge
            // also reflects the current unread flags of the items.
            UpdateNewCircle();
        }
    }

    /// <summary>
    /// HasNew is true when a candidate is pending or at least one friend has unread messages. It is
    /// reset first so that clearing the last unread flag turns the badge off. Items do not notify
    /// this view, so callers must call this after changing any item's HasUnread.
    /// </summary>
    private void UpdateNewCircle()
    {
        HasNew = false;
        if (HasNewCandidate)
        {
            HasNew = true;
            return;
        }
        foreach (var itemViewModel in ViewModelList)
            if (itemViewModel.HasUnread)
            {
                HasNew = true;
                return;
            }
    }
    #endregion

    #region Propertyies
    public ItemViewModel SelectedViewModel { get; set; }
    #endregion

    #region GameEvent
    /// <summary>
    /// Each handler added here has a matching removal with the same delegate in OnDisable. Keep the
    /// two lists in step when adding an event.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.FriendRemoveAllMessage, 好友_清空聊天记录);
        NetworkFactory.AddSubEventListener(SubEventCode.FriendHistoryListResponse, 好友_聊天记录);
        NetworkFactory.AddSubEventListener(SubEventCode.FriendListResponse, 好友_好友列表);
        NetworkFactory.AddSubEventListener(SubEventCode.AddFriendByFidResponse, 好友_新好友通知);
        NetworkFactory.AddSubEventListener(SubEventCode.FriendRemoveResponse, 好友_删除好友);
        NetworkFactory.AddSubEventListener(SubEventCode.FriendSendMessageResponse, 好友_新消息通知);
        NetworkFactory.AddSubEventListener(SubEventCode.MailNewAlert, Alert_新邮件);
        NetworkFactory.AddSubEventListener(SubEventCode.On好友_上线, On好友_上线);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.FriendRemoveAllMessage, 好友_清空聊天记录);
        NetworkFactory.RemoveSubEventListener(SubEventCode.FriendHistoryListResponse, 好友_聊天记录);
        NetworkFactory.RemoveSubEventListener(SubEventCode.FriendListResponse, 好友_好友列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.AddFriendByFidResponse, 好友_新好友通知);
        NetworkFactory.RemoveSubEventListener(SubEventCode.FriendRemoveResponse, 好友_删除好友);
        NetworkFactory.RemoveSubEventListener(SubEventCode.FriendSendMessageResponse, 好友_新消息通知);
        NetworkFactory.RemoveSubEventListener(SubEventCode.MailNewAlert, Alert_新邮件);
        NetworkFactory.RemoveSubEventListener(SubEventCode.On好友_上线, On好友_上线);
    }

    /// <summary>
    /// Parameter 1 is the friend id and parameter 2 the new status. Only friends already in the
    /// list are updated; an id with no entry is only logged.
    /// </summary>
    private void On好友_上线(EventData response)
    {
        ObjectId fid;
        GameUtils.TryReadDic(response.Parameters, 1, out fid);

        PlayerOnlineStatus status;
        GameUtils.TryReadDic(response.Parameters, 2, out status);

        Debug.LogFormat("收到了好友上线的消息 {0},{1}", fid, status);
        ItemViewModel itemVm = ViewModelList.FirstOrDefault(p => p.Id == fid);

        if (itemVm != null)
        {
            Debug.LogFormat("收到了好友上线的消息A {0},{1}", fid, status);
            itemVm.OnlineStatus = status;

        }
        else
        {
            Debug.LogFormat("收到了好友上线的消息B {0},{1}", fid, status);

        }
    }
    /// <summary>
    /// Sets the mail badge. It stays on until OnClickAlert runs through ClickAlertCommand.
    /// </summary>
    private void Alert_新邮件(EventData response)
    {
        MailAlert = true;
    }

    void OnClickAlert()
    {
        Debug.LogFormat("OnClickAlert mail");
        MailAlert = false;
    }


    /// <summary>
    /// Parameter 1 is the sender's friend id and parameter 2 the message record in the layout
    /// AddHistory reads. SetupNewFriend returns the existing item or appends a new bare one, so a
    /// message from an id not yet listed still gets an entry.
    /// </summary>
    private void 好友_新消息通知(EventData response)
    {
        Debug.LogFormat("收到了新消息 {0}", View.IsHidden);

        ObjectId fid;
        GameUtils.TryReadDic(response.Parameters, 1, out fid);

        Dictionary<byte, object> info;
        GameUtils.TryReadDic(response.Parameters, 2, out info);

        var vm = SetupNewFriend(fid);

        if (vm != null)
        {
            UpdateNewCircle();
            AddHistory(vm, info);

            // A message counts as unread unless it belongs to the open chat while the panel is
            // visible. For example, with friend A selected and the panel shown, a message from A
            // is just appended, while one from B marks B unread and lights HasNew.
            if (vm != SelectedViewModel || View.IsHidden)
            {
                vm.HasUnread = true;
                UpdateNewCircle();
            }
        }
    }

    /// <summary>
    /// When the removed friend is the open chat, its chat list is cleared so that bound chat views
    /// empty. SelectedViewModel still points at the removed item afterwards.
    /// </summary>
    private void 好友_删除好友(EventData response)
    {
        ObjectId fid;
        GameUtils.TryReadDic(response.Parameters, 1, out fid);

        var vm = ViewModelList.FirstOrDefault(p => p.Id == fid);
        if (vm != null)
        {
            if (vm == SelectedViewModel)
                vm.ChatList.Clear();
            ViewModelList.Remove(vm);
        }
    }

    /// <summary>
    /// The response parameters use the same keyed layout as one friend-list element, so they go
    /// straight to AddFriend. The totals are not recounted here.
    /// </summary>
    private void 好友_新好友通知(EventData response)
    {
        AddFriend(response.Parameters);
    }

    /// <summary>
    /// An empty-id placeholder keeps SelectedViewModel non-null before any click. 发送消息 checks for
    /// ObjectId.Empty and refuses to send to it.
    /// </summary>
    protected override void OnStart()
    {
        SelectedViewModel = new ItemViewModel(ObjectId.Empty);
        ClickAlertCommand = new DelegateCommand(OnClickAlert);
    }
    #endregion

    #region Show Hide

    /// <summary>
    /// Each show requests the friend list again, and the reply arrives in 好友_好友列表. The open chat's
    /// unread flag is cleared because its messages are now visible, and the chat scrolls to the
    /// newest message.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.FriendList); // 消息走这里走下去
        if (SelectedViewModel != null)
        {
            SelectedViewModel.HasUnread = false;
            UpdateNewCircle();
            StartCoroutine(ScrollDown());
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
    #endregion

    #region NetEvent
    /// <summary>
    /// Parameter 1 is a list of per-friend dictionaries. Existing items are updated in place and
    /// new ids are appended; items missing from the reply are not removed. The totals are recounted
    /// once, after the whole list.
    /// </summary>
    public void 好友_好友列表(EventData response)
    {
        IList fList;
        GameUtils.TryReadDic(response.Parameters, 1, out fList);

        foreach (Dictionary<byte, object> elem in fList)
        {
            AddFriend(elem);
        }

        RefreshCount();
    }

    /// <summary>
    /// Only PlayerOnlineStatus.Online counts as online. For example, five items with two Online
    /// give TotalFriends 5 and OnlineFriends 2.
    /// </summary>
    void RefreshCount()
    {
        TotalFriends = ViewModelList.Count;
        OnlineFriends = ViewModelList.Count(p => p.OnlineStatus == PlayerOnlineStatus.Online);
    }

    /// <summary>
    /// 增加一个NewItem
    /// </summary>
    /// <param name="dic"></param>
    private void AddFriend(Dictionary<byte, object> dic)
    {
        // Keys are 2 id, 3 character meta id (byte), 4 name, 5 level and 8 online status. The
        // indexer throws if a key is missing, and a cast throws if a value has another type.
        var fid = (ObjectId)dic[2];
        var characterId = (byte)dic[3];
        var level = (int)dic[5];
        var name = (string)dic[4];

        var vm = SetupNewFriend(fid);

        // The character id is looked up in the CharacterObject meta table to get the icon prefab
        // name that becomes Sprite.
        var meta = Hope.Common.Meta.MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == characterId);
        var model = meta.ModelMeta;

        vm.Level = level;
        vm.Sprite = model.IconPrefab;
        vm.Name = name;
        vm.Meta = meta;

        vm.OnlineStatus = (PlayerOnlineStatus)dic[8];
    }

    /// <summary>
    /// 增加一个NewItem
    /// </summary>
    /// <param name="id"></param>
    private ItemViewModel SetupNewFriend(ObjectId id)
    {
        // Returns the existing entry for this id, so repeated list replies or messages update one
        // item instead of duplicating it.
        var vm = ViewModelList.FirstOrDefault(p => p.Id == id);
        if (vm != null)
            return vm;

        vm = new ItemViewModel(id);
        // Both commands capture this vm, so each row's click and menu act on its own item.
        vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));
        vm.GetMenuCommand = new DelegateCommand(() => GetMenuCommand(vm));

        ViewModelList.Add(vm);
        return vm;
    }

    /// <summary>
    /// Deselects every row before selecting this one, so at most one row shows as selected.
    /// Publishing under "ActiveChatViewModel" binds the chat area to the chosen friend. History is
    /// requested on each click until 好友_聊天记录 sets IsHistoryLoaded.
    /// </summary>
    protected void OnClickItem(ItemViewModel vm)
    {
        foreach (var m in ViewModelList) m.Selected = false;
        vm.Selected = true;
        vm.HasUnread = false;
        UpdateNewCircle();

        SelectedViewModel = vm;
        BindingHelper.AddSource("ActiveChatViewModel", SelectedViewModel);
        if (!vm.IsHistoryLoaded)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.FriendHistoryList, vm.Id);
        }

        StartCoroutine(ScrollDown());
    }

    /// <summary>
    /// Requests hero data for this friend's id.
    /// </summary>
    protected void GetMenuCommand(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.HeroSimpleData, vm.Id); // 消息走这里走下去

    }

    public void AddMessageEvent(Components.Events.SendFriendMessage e)
    {
    }

    /// <summary>
    /// Waits for the end of the frame so the layout includes newly added chat rows before jumping.
    /// A verticalNormalizedPosition of 0 is the bottom of a vertical ScrollRect.
    /// </summary>
    IEnumerator ScrollDown()
    {
        yield return new WaitForEndOfFrame();
        scrollRect.verticalNormalizedPosition = 0f;
    }

    /// <summary>
    /// Clears the local chat of the friend in parameter 1, then shows the success bubble even when
    /// no item matched.
    /// </summary>
    public void 好友_清空聊天记录(EventData response)
    {
        ObjectId fid;
        GameUtils.TryReadDic(response.Parameters, 1, out fid);

        var vm = ViewModelList.FirstOrDefault(p => p.Id == fid);

        if (vm != null)
        {
            vm.ChatList.Clear();
        }

        视图_冒泡消息.ShowMessage("清除成功");
    }
    /// <summary>
    /// Only sends the request. The local list is cleared when the reply reaches 好友_清空聊天记录.
    /// </summary>
    public void ClearMessage()
    {
        if (SelectedViewModel != null)
            NetworkFactory.SendOperationEvent(OperationEventCode.FriendRemoveAllMessage, SelectedViewModel.Id);
    }

    /// <summary>
    /// Parameter 1 is the friend id and parameter 2 a list of message records. The chat is cleared
    /// before refilling so that a repeated reply does not duplicate rows, and IsHistoryLoaded stops
    /// OnClickItem from asking again.
    /// </summary>
    public void 好友_聊天记录(EventData response)
    {
        ObjectId fid;
        GameUtils.TryReadDic(response.Parameters, 1, out fid);

        IList history;
        GameUtils.TryReadDic(response.Parameters, 2, out history);

        var vm = ViewModelList.FirstOrDefault(p => p.Id == fid);

        if (vm == null)
            return;

        vm.ChatList.Clear();
        vm.IsHistoryLoaded = true;


        foreach (Dictionary<byte, object> elem in history)
        {
            AddHistory(vm, elem);
        }

        StartCoroutine(ScrollDown());
    }

    /// <summary>
    /// Record keys are 3 text, 4 FriendChatHistoryType and 5 timestamp. Self entries are shown with
    /// the local hero's name and icon.
    /// </summary>
    private void AddHistory(ItemViewModel vm, Dictionary<byte, object> dic)
    {
        Debug.LogFormat("收到了和{0}相关的消息", vm.Name);

        var type = (FriendChatHistoryType)dic[4];
        var message = (string)dic[3];
        var createdAt = (DateTime)dic[5];

        var chatItemViewModel = new ChatItemViewModel(vm)
        {
            HistoryType = type,
            Content = message,
            CreatedAt = createdAt
        };

        vm.ChatList.Add(chatItemViewModel);
        StartCoroutine(ScrollDown());

    }
    #endregion

    /// <summary>
    /// One friend row plus its chat history. Id is the key used for every lookup and network
    /// request in this view.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;

        public ObservableList<ChatItemViewModel> ChatList { get; set; } = new ObservableList<ChatItemViewModel>();
        public CharacterObject Meta;

        public ItemViewModel(ObjectId id)
        {
            Id = id;
        }
        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private string _desc;

        /// <summary>
        /// Set once history has been received and not reset in this class. After that, new messages
        /// reach ChatList only through AddHistory.
        /// </summary>
        public bool IsHistoryLoaded;

        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }

        private string _sprite;

        private PlayerOnlineStatus _onlineStatus;
        public PlayerOnlineStatus OnlineStatus
        {
            get { return _onlineStatus; }
            set { SetProperty(ref _onlineStatus, value); }
        }

        private int _level;
        public int Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value); }
        }

        private bool _hasUnread;
        public bool HasUnread
        {
            get { return _hasUnread; }
            set { SetProperty(ref _hasUnread, value); }
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        private ICommand _getMenuCommand;

        public ICommand GetMenuCommand
        {
            get { return _getMenuCommand; }
            set { SetProperty(ref _getMenuCommand, value); }
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }
    }

    /// <summary>
    /// One chat line. Name and Sprite are computed on each read: Self entries take the local hero's
    /// name and icon, and other entries take the owning friend item's current values.
    /// </summary>
    public class ChatItemViewModel : BindableObject
    {
        public CharacterObject Meta;

        public 视图_好友.ItemViewModel Vm;
        public ChatItemViewModel(ItemViewModel vm)
        {
            Vm = vm;
        }

        public string Name
        {

            get
            {
                if (HistoryType == FriendChatHistoryType.Self)
                {
                    return HeroManager.HeroName;
                }
                return Vm.Name;
            }
        }
        private DateTime _createdAt;
        public DateTime CreatedAt
        {
            get { return _createdAt; }
            set { SetProperty(ref _createdAt, value); }
        }

        public string Sprite
        {
            get
            {
                if (HistoryType == FriendChatHistoryType.Self)
                {
                    return HeroManager.CharacterMeta.ModelMeta.IconPrefab;
                }
                return Vm.Sprite;
            }
        }

        private string _content;
        public string Content
        {
            get { return _content; }
            set { SetProperty(ref _content, value); }
        }

        private FriendChatHistoryType _historyType;
        public FriendChatHistoryType HistoryType
        {
            get { return _historyType; }
            set { SetProperty(ref _historyType, value); }
        }
    }

    public InputField inputField;
    public ScrollRect scrollRect;

    /// <summary>
    /// Refuses empty text and the empty-id placeholder. Otherwise it sends the text to the selected
    /// friend and clears the field; nothing is added to ChatList here.
    /// </summary>
    public void 发送消息()
    {
        if (string.IsNullOrEmpty(inputField.text))
        {
            视图_冒泡消息.ShowMessage("不能发送空消息");
        }

        else if (SelectedViewModel.Id == ObjectId.Empty)
        {
            视图_冒泡消息.ShowMessage("请选择聊天对象");
        }
        else
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.FriendSendMessage, SelectedViewModel.Id, inputField.text); // 消息走这里走下去
            inputField.text = "";
        }
    }

    /// <summary>
    /// OnGUI can run several times per frame, and GetKey stays true while Return is held. The
    /// non-empty check stops a second send once 发送消息 has cleared the field.
    /// </summary>
    void OnGUI()
    {
        if (inputField.isFocused == true && inputField.text != "" && Input.GetKey(KeyCode.Return))
        {
            发送消息();
        }
    }
}
