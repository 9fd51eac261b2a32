/*
 * Runs the chat view model: it takes channel messages from network sub-events, keeps them as item
 * view models in per-channel lists of at most 50, and sends typed text back to the server.
 * OnEnable and OnDisable add and remove four handlers. Each handler reads positional event
 * parameters and calls AddMessage for its own channel. When the matching 显示 flag is set, it also
 * adds the message to 综合频道 and pushes it to the 视图_聊天面板 cache. OnStart must wire each
 * ChannelViewModel to its list and ScrollRect before AddMessage can use it. ActiveChannel and
 * AutoDown are shared state that decide which ScrollRect ScrollDown moves and which channel code
 * SendMessage sends.
 */
using Doozy.Engine.UI;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class 视图_聊天频道 : BaseViewModel<视图_聊天频道>
{
    /// <summary>
    /// Listeners are added here and removed in OnDisable with the same method groups, so a disabled
    /// view receives no chat events; the two lists of calls must stay paired or a handler would
    /// remain registered after disable.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.On频道_发送缓存, On频道_发送缓存);
        NetworkFactory.AddSubEventListener(SubEventCode.On频道_广播当前消息, 频道_广播当前消息);
        NetworkFactory.AddSubEventListener(SubEventCode.On频道_广播世界消息, 频道_广播世界消息);
        NetworkFactory.AddSubEventListener(SubEventCode.On频道_广播系统消息, 频道_广播系统消息);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.On频道_发送缓存, On频道_发送缓存);
        NetworkFactory.RemoveSubEventListener(SubEventCode.On频道_广播当前消息, 频道_广播当前消息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.On频道_广播世界消息, 频道_广播世界消息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.On频道_广播系统消息, 频道_广播系统消息);
    }

    /// <summary>
    /// Parameter 2 holds a list of cached messages; each entry is deserialized into a
    /// ChannelMessageContract and replayed through AddMessage as a 世界频道 message, whatever its
    /// original channel.
    /// </summary>
    private void On频道_发送缓存(EventData response)
    {

        System.Collections.IList messageType;
        GameUtils.TryReadDic<System.Collections.IList>(response.Parameters, (byte)1, out messageType);
        System.Collections.IList cacheList;
        GameUtils.TryReadDic<System.Collections.IList>(response.Parameters, (byte)2, out cacheList);
        // The foreach casts every element to Dictionary<byte, object>, so an element of any other
        // type throws InvalidCastException and stops the replay partway.
        foreach (System.Collections.Generic.Dictionary<byte, object> parameter in cacheList)
        {
            ChannelMessageContract contract = new ChannelMessageContract();
            NetworkDataContract<ChannelMessageContract>.Deserialize(parameter, contract);
            ObjectId actorId = contract.ActorId;
            string actorName = contract.ActorName;
            byte characterType = contract.CharacterType;
            string content = contract.Content;
            AddMessage(世界频道, ChatChannelTypeCode.世界频道, actorId, actorName, characterType, content);
            // While 显示世界频道 is true, the cached message is also copied to 综合频道 and to the panel
            // cache, the same rule the live world handler applies.
            if (显示世界频道)
            {
                AddMessage(综合频道, ChatChannelTypeCode.世界频道, actorId, actorName, characterType, content);
                BaseViewModel<视图_聊天面板>.Instance.PushToCache(ChatChannelTypeCode.世界频道, actorId, actorName, content);
            }
        }
    }

    public void 开始录制()
    {

    }

    public void 停止录制()
    {

    }

    /// <summary>
    /// Keys 1 to 4 carry sender id, sender name, character type and content, the same layout the
    /// world handler reads. Here PushToCache runs whether or not 显示当前频道 is set, while the 综合频道 copy
    /// depends on it.
    /// </summary>
    private void 频道_广播当前消息(EventData response)
    {
        ObjectId writeId;
        GameUtils.TryReadDic<ObjectId>(response.Parameters, (byte)1, out writeId);
        string writeName;
        GameUtils.TryReadDic<string>(response.Parameters, (byte)2, out writeName);
        byte characterTypeCode;
        GameUtils.TryReadDic<byte>(response.Parameters, (byte)3, out characterTypeCode);
        string content;
        GameUtils.TryReadDic<string>(response.Parameters, (byte)4, out content);
        Debug.LogFormat("收到了当前消息:{0}", writeName);
        AddMessage(当前频道, ChatChannelTypeCode.当前频道, writeId, writeName, characterTypeCode, content);
        if (显示当前频道)
        {
            AddMessage(综合频道, ChatChannelTypeCode.当前频道, writeId, writeName, characterTypeCode, content);
        }
        BaseViewModel<视图_聊天面板>.Instance.PushToCache(ChatChannelTypeCode.当前频道, writeId, writeName, content);
    }

    /// <summary>
    /// World messages go to 世界频道 every time; the 综合频道 copy and the panel cache push both depend on
    /// 显示世界频道.
    /// </summary>
    private void 频道_广播世界消息(EventData response)
    {
        Debug.LogFormat("收到了世界消息");
        ObjectId writeId;
        GameUtils.TryReadDic<ObjectId>(response.Parameters, (byte)1, out writeId);
        string writeName;
        GameUtils.TryReadDic<string>(response.Parameters, (byte)2, out writeName);
        byte characterTypeCode;
        GameUtils.TryReadDic<byte>(response.Parameters, (byte)3, out characterTypeCode);
        string content;
        GameUtils.TryReadDic<string>(response.Parameters, (byte)4, out content);

        AddMessage(世界频道, ChatChannelTypeCode.世界频道, writeId, writeName, characterTypeCode, content);
        if (显示世界频道)
        {
            AddMessage(综合频道, ChatChannelTypeCode.世界频道, writeId, writeName, characterTypeCode, content);
            BaseViewModel<视图_聊天面板>.Instance.PushToCache(ChatChannelTypeCode.世界频道, writeId, writeName, content);
        }
    }

    /// <summary>
    /// System broadcasts carry only the content, at key 1, and reuse the static 插入系统消息 path.
    /// </summary>
    private void 频道_广播系统消息(EventData response)
    {
        string content;
        GameUtils.TryReadDic<string>(response.Parameters, (byte)1, out content);
        插入系统消息(content);
    }

    /// <summary>
    /// Static, so other code can post system text without holding this view. Each target is
    /// null-checked on its own, so the panel cache still receives the text when no 视图_聊天频道 instance
    /// exists. The sender is ObjectId.Empty with an empty name, and 1 is passed as the character id
    /// that ItemViewModel looks up.
    /// </summary>
    public static void 插入系统消息(string content)
    {
        if (BaseViewModel<视图_聊天频道>.Instance != null)
        {
            BaseViewModel<视图_聊天频道>.Instance.AddMessage(
                BaseViewModel<视图_聊天频道>.Instance.系统频道, ChatChannelTypeCode.系统频道, ObjectId.Empty, "", 1, content);
        }
        if (BaseViewModel<视图_聊天面板>.Instance == null)
            return;
        BaseViewModel<视图_聊天面板>.Instance.PushToCache(ChatChannelTypeCode.系统频道, ObjectId.Empty, "", content);
    }

    public UIView SettingView;

    /// <summary>
    /// OnStart assigns these lists to the channels' MessageList fields, so AddMessage on a channel
    /// changes these same list objects.
    /// </summary>
    public ObservableList<ItemViewModel> 系统消息列表 { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 当前消息列表 { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 世界消息列表 { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 综合消息列表 { get; set; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// MessageList and ScrollRect on these channels stay null until SetupChannel runs in OnStart;
    /// AddMessage reads channel.MessageList.Count, so it needs that setup first.
    /// </summary>
    public ChannelViewModel 系统频道 { get; set; } = new ChannelViewModel(ChatChannelTypeCode.系统频道, "系统");
    public ChannelViewModel 当前频道 { get; set; } = new ChannelViewModel(ChatChannelTypeCode.当前频道, "当前");
    public ChannelViewModel 世界频道 { get; set; } = new ChannelViewModel(ChatChannelTypeCode.世界频道, "世界");
    public ChannelViewModel 综合频道 { get; set; } = new ChannelViewModel(ChatChannelTypeCode.综合频道, "综合");

    /// <summary>
    /// Filled in SetupChannel order (当前, 世界, 系统, 综合). It is searched to mark selection, to find a
    /// channel by code, and to find the ScrollRect of ActiveChannel.
    /// </summary>
    public ObservableList<ChannelViewModel> ChannelViewModelList { get; set; } = new ObservableList<ChannelViewModel>();

    private bool _显示世界频道;

    /// <summary>
    /// Read by the world and cache handlers to decide whether world messages reach 综合频道 and the
    /// panel cache.
    /// </summary>
    public bool 显示世界频道
    {
        get
        {
            return _显示世界频道;
        }
        set
        {
            SetProperty(ref _显示世界频道, value, "显示世界频道");
        }
    }

    private bool _显示跨服频道;

    public bool 显示跨服频道
    {
        get
        {
            return _显示跨服频道;
        }
        set
        {
            SetProperty(ref _显示跨服频道, value, "显示跨服频道");
        }
    }

    private bool _显示当前频道;

    /// <summary>
    /// Read by the current-channel handler to decide whether a message is copied into 综合频道.
    /// </summary>
    public bool 显示当前频道
    {
        get
        {
            return _显示当前频道;
        }
        set
        {
            SetProperty(ref _显示当前频道, value, "显示当前频道");
        }
    }

    private bool _显示帮派频道;

    public bool 显示帮派频道
    {
        get
        {
            return _显示帮派频道;
        }
        set
        {
            SetProperty(ref _显示帮派频道, value, "显示帮派频道");
        }
    }

    /// <summary>
    /// While true, every AddMessage starts a ScrollDown. Showing the view and clicking a channel
    /// set it true, dragging sets it false, and ClickAutoDownCommand toggles it.
    /// </summary>
    private bool _autoDown;

    public bool AutoDown
    {
        get
        {
            return _autoDown;
        }

        set
        {
            SetProperty(ref _autoDown, value, "AutoDown");
        }
    }

    private ICommand _clickAutoDownCommand;
    public ICommand ClickAutoDownCommand
    {
        get
        {
            return _clickAutoDownCommand;
        }

        set
        {
            SetProperty(ref _clickAutoDownCommand, value, "ClickAutoDownCommand");
        }
    }

    /// <summary>
    /// Picks the ScrollRect that ScrollDown moves and the code that SendMessage casts to byte and
    /// sends. It is set only through OnClickChannel.
    /// </summary>
    private ChatChannelTypeCode _activeChannel;
    public ChatChannelTypeCode ActiveChannel
    {
        get
        {
            return _activeChannel;
        }

        set
        {
            SetProperty(ref _activeChannel, value, "ActiveChannel");
        }
    }

    /// <summary>
    /// One chat line. The constructor fills every field and builds the three commands, so each item
    /// acts on its own Id, Content and LinkStr.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public string LinkStr;



        private ChatChannelTypeCode _channelType;

        public ChatChannelTypeCode ChannelType
        {
            get
            {
                return _channelType;
            }

            set
            {
                SetProperty(ref _channelType, value, "ChannelType", false);
            }
        }

        private bool _hasLink;

        public bool HasLink
        {
            get
            {
                return _hasLink;
            }

            set
            {
                SetProperty(ref _hasLink, value, "HasLink", false);
            }
        }



        private ObjectId _id;

        public ObjectId Id
        {
            get
            {
                return _id;
            }

            set
            {
                SetProperty(ref _id, value, "Id", false);
            }
        }



        private string _playerName;

        public string PlayerName
        {
            get
            {
                return _playerName;
            }

            set
            {
                SetProperty(ref _playerName, value, "PlayerName", false);
            }
        }

        private string _sprite;

        public string Sprite
        {
            get
            {
                return _sprite;
            }

            set
            {
                SetProperty(ref _sprite, value, "Sprite", false);
            }
        }

        private string _content;

        public string Content
        {
            get
            {
                return _content;
            }

            set
            {
                SetProperty(ref _content, value, "Content", false);
            }
        }

        private ICommand _clickIconCommand;

        public ICommand ClickIconCommand
        {
            get
            {
                return _clickIconCommand;
            }

            set
            {
                SetProperty(ref _clickIconCommand, value, "ClickIconCommand", false);
            }
        }

        private ICommand _clickLinkCommand;

        public ICommand ClickLinkCommand
        {
            get
            {
                return _clickLinkCommand;
            }

            set
            {
                SetProperty(ref _clickLinkCommand, value, "ClickLinkCommand", false);
            }
        }

        private ICommand _clickCopyCommand;

        public ICommand ClickCopyCommand
        {
            get
            {
                return _clickCopyCommand;
            }

            set
            {
                SetProperty(ref _clickCopyCommand, value, "ClickCopyCommand", false);
            }
        }

        public ItemViewModel(ChatChannelTypeCode channelTypeCode, ObjectId id, string playerName, int characterId, string content, string linkStr)
        {
            // The character type from the event, widened to int, is matched against
            // CharacterObject.Id by a linear scan for each new message. With no match, Sprite
            // stays null, an error is logged, and the item is still built.
            var d2CharacterMeta = MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == characterId);
            if (d2CharacterMeta != null)
            {
                ModelObject modelObject = d2CharacterMeta.ModelMeta;
                Sprite = modelObject.IconPrefab;
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("not found character id " + characterId);
            }
            ChannelType = channelTypeCode;
            Id = id;
            PlayerName = playerName;
            Content = content;
            LinkStr = linkStr;
            // HasLink is only ever set to true here; for an empty or null link it keeps its
            // default false, which OnClickLink uses as its guard.
            if (string.IsNullOrEmpty(LinkStr) == false)
            {
                HasLink = true;
            }
            ClickIconCommand = new DelegateCommand(OnClickIcon, null);
            ClickLinkCommand = new DelegateCommand(OnClickLink, null);
            ClickCopyCommand = new DelegateCommand(OnClickCopy, null);
        }

        private void OnClickCopy()
        {
            // Writes the message text to the system clipboard, then shows a confirmation bubble.
            GUIUtility.systemCopyBuffer = Content;
            视图_冒泡消息.ShowMessage("复制成功");
        }

        private void OnClickLink()
        {
            if (HasLink == false)
            {
                return;
            }
            GameManager.Instance.打开淘宝(LinkStr);
        }

        private void OnClickIcon()
        {
            // Sends the sender's ObjectId as the request argument; for system messages this is
            // ObjectId.Empty.
            NetworkFactory.SendOperationEvent(OperationEventCode.OperationGetActorInfo, Id);
        }
    }


    /// <summary>
    /// A channel tab. MessageList and ScrollRect are plain fields, assigned once by SetupChannel
    /// and not raised as property changes.
    /// </summary>
    public class ChannelViewModel : BindableObject
    {
        private string _channelName;

        public string ChannelName
        {
            get
            {
                return _channelName;
            }

            set
            {
                SetProperty(ref _channelName, value, "ChannelName", false);
            }
        }

        private ChatChannelTypeCode _channelType;

        public ChatChannelTypeCode ChannelType
        {
            get
            {
                return _channelType;
            }

            set
            {
                SetProperty(ref _channelType, value, "ChannelType", false);
            }
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get
            {
                return _clickCommand;
            }

            set
            {
                SetProperty(ref _clickCommand, value, "ClickCommand", false);
            }
        }

        private bool _selected;

        public bool Selected
        {
            get
            {
                return _selected;
            }

            set
            {
                SetProperty(ref _selected, value, "Selected", false);
            }
        }

        public ObservableList<ItemViewModel> MessageList;

        public ScrollRect ScrollRect;

        public ChannelViewModel(ChatChannelTypeCode channelTypeCode, string channelName)
        {
            ChannelType = channelTypeCode;
            ChannelName = channelName;
        }
    }

    /// <summary>
    /// Channels are set up before OnClickChannel runs, because OnClickChannel walks
    /// ChannelViewModelList to clear the other tabs' selection. Selecting 当前频道 last sets the
    /// starting ActiveChannel and AutoDown.
    /// </summary>
    protected override void OnStart()
    {
        SetupChannel(当前频道, 当前消息列表, _ScrollRect_当前);
        SetupChannel(世界频道, 世界消息列表, _ScrollRect_世界);
        SetupChannel(系统频道, 系统消息列表, _ScrollRect_系统);
        SetupChannel(综合频道, 综合消息列表, _ScrollRect_综合);

        显示世界频道 = true;
        显示帮派频道 = true;
        显示当前频道 = true;
        显示跨服频道 = true;
        ClickAutoDownCommand = new DelegateCommand(OnClickAutoDown);
        OnClickChannel(当前频道);
    }

    /// <summary>
    /// Flipping AutoDown on also scrolls at once; flipping it off only stops later scrolls.
    /// </summary>
    private void OnClickAutoDown()
    {
        AutoDown = !AutoDown;
        if (AutoDown)
        {
            StartCoroutine(ScrollDown());
        }
    }

    /// <summary>
    /// Each show turns auto-scrolling back on, but no scroll starts until the next message or
    /// channel click.
    /// </summary>
    protected override void OnShowStart()
    {
        AutoDown = true;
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
    /// The lambda captures this call's channelViewModel, so each tab's ClickCommand selects its own
    /// channel. Calling this twice for one channel would add it to ChannelViewModelList twice.
    /// </summary>
    private void SetupChannel(ChannelViewModel channelViewModel, ObservableList<ItemViewModel> messageList, ScrollRect scrollRect)
    {
        channelViewModel.ClickCommand = new DelegateCommand(() => OnClickChannel(channelViewModel));
        channelViewModel.MessageList = messageList;
        channelViewModel.ScrollRect = scrollRect;
        ChannelViewModelList.Add(channelViewModel);
    }

    /// <summary>
    /// A code with no set-up channel is ignored; otherwise it behaves exactly like clicking that
    /// tab.
    /// </summary>
    public void SwitchChannel(ChatChannelTypeCode channelTypeCode)
    {
        ChannelViewModel channelViewModel = ChannelViewModelList.FirstOrDefault(p => p.ChannelType == channelTypeCode);
        if (channelViewModel != null)
        {
            OnClickChannel(channelViewModel);
        }
    }

    /// <summary>
    /// ScrollDown is started before ActiveChannel changes. Because it waits for the end of the
    /// frame, it reads the new ActiveChannel and scrolls the newly selected tab's ScrollRect.
    /// </summary>
    private void OnClickChannel(ChannelViewModel channelViewModel)
    {
        AutoDown = true;
        StartCoroutine(ScrollDown());
        foreach (ChannelViewModel channel in ChannelViewModelList)
        {
            if (channelViewModel != channel)
            {
                channel.Selected = false;
            }
        }
        ActiveChannel = channelViewModel.ChannelType;
        channelViewModel.Selected = true;
    }

    public InputField _InputField;
    public ScrollRect _ScrollRect_当前;
    public ScrollRect _ScrollRect_世界;
    public ScrollRect _ScrollRect_系统;
    public ScrollRect _ScrollRect_综合;
    /// <summary>
    /// Empty text is rejected with a bubble message. The field is cleared before sending, so
    /// OnGUI's non-empty check blocks further sends while Return stays held.
    /// </summary>
    public void SendMessage()
    {
        if (string.IsNullOrEmpty(_InputField.text))
        {
            视图_冒泡消息.ShowMessage("不能发送空消息");
            return;
        }

        var message = _InputField.text;
        _InputField.text = "";
        NetworkFactory.SendOperationEvent(OperationEventCode.OperationSendChannelMessage, (byte)ActiveChannel, message);
    }

    /// <summary>
    /// When the list already holds 50 items, the oldest one at index 0 is removed before the new
    /// one is added. For example, 50 items drop to 49 and then return to 50, so this method never
    /// grows a list past 50.
    /// </summary>
    void AddMessage(ChannelViewModel channel, ChatChannelTypeCode channelTypeCode, ObjectId id, string playerName, int characterId, string content, string linkStr = "")
    {
        if (channel.MessageList.Count >= 50)
        {
            channel.MessageList.RemoveAt(0);
        }
        ItemViewModel viewModel = new ItemViewModel(channelTypeCode, id, playerName, characterId, content, linkStr);
        channel.MessageList.Add(viewModel);
        // Each added message starts its own coroutine, so several messages in one frame queue
        // several identical scrolls.
        if (AutoDown)
        {
            StartCoroutine(ScrollDown());
        }
    }

    /// <summary>
    /// Waiting for end of frame lets the layout include the newly added items before scrolling. A
    /// verticalNormalizedPosition of 0 is the bottom of a Unity ScrollRect. The target is the
    /// active channel's ScrollRect, not the one that received the message.
    /// </summary>
    IEnumerator ScrollDown()
    {
        yield return new WaitForEndOfFrame();
        ScrollRect scrollRect = ChannelViewModelList.FirstOrDefault(p => p.ChannelType == ActiveChannel)?.ScrollRect;
        if (scrollRect != null)
            scrollRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// OnGUI can run several times per frame and GetKey stays true while Return is held; only the
    /// text clearing in SendMessage stops a second send.
    /// </summary>
    private void OnGUI()
    {
        if (_InputField.isFocused && _InputField.text != "")
        {
            if (UnityEngine.Input.GetKey(KeyCode.Return))
            {
                SendMessage();
            }
        }
    }

    /// <summary>
    /// Dragging turns off auto-scrolling until a show, a channel click or the AutoDown toggle turns
    /// it back on.
    /// </summary>
    public void 开始拖动()
    {
        AutoDown = false;
    }
}
