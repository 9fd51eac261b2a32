/*
 * Drives the short chat bar on screen. PushToCache queues incoming messages, and a loop started in
 * OnStart moves at most one of them every half second into ViewModelList. That list keeps at most
 * five entries, dropping the oldest, and the scroll view is pushed to the bottom after each
 * addition. Clicking a message switches the chat channel to the message's channel and opens the
 * chat channel node. The microphone buttons pass through to the voice message view.
 */
using System.Collections;
using System.Collections.Generic;
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 视图_聊天面板 : BaseViewModel<视图_聊天面板>
{
    /// <summary>
    /// The bound bar list; AddToBarList keeps it at five entries or fewer.
    /// </summary>
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// First-in first-out queue with no size cap, drained one item per tick; three messages pushed
    /// together appear about 0.5, 1.0 and 1.5 s later.
    /// </summary>
    List<ItemViewModel> _barCache = new List<ItemViewModel>();
    public ScrollRect _ScrollRect;

    /// <summary>
    /// Read from local settings on every access rather than stored.
    /// </summary>
    public bool EnableWechat => GameManager.Instance.LocalSettings.EnableWechat;

    protected override void OnStart()
    {
        StartCoroutine(BarMessageQueue());
    }

    protected override void OnShowStart()
    {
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

    public void 按下话筒()
    {
        BaseViewModel<视图_语音消息>.Instance.按下话筒();
    }

    public void 松开话筒()
    {
        BaseViewModel<视图_语音消息>.Instance.松开话筒();
    }

    public void PushToCache(ChatChannelTypeCode channelTypeCode, ObjectId id, string playerName, string content)
    {
        ItemViewModel vm = new ItemViewModel(channelTypeCode, id, playerName, content);
        // The lambda captures this vm, so each click uses its own message's channel.
        vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));
        _barCache.Add(vm);
    }

    private void OnClickItem(ItemViewModel vm)
    {
        Debug.LogFormat("你点击了item");
        // The channel is switched before the chat channel node is loaded.
        BaseViewModel<视图_聊天频道>.Instance.SwitchChannel(vm.ChatChannel);
        GraphNodeLoader.LoadNode("其他", "聊天频道");
    }

    public void OnClickChatPanel()
    {
        GraphNodeLoader.LoadNode("其他", "聊天频道");
    }

    public void OnLinkSelection(string linkID, string linkText, int linkIndex)
    {
        Debug.Log("MHT Link Index: " + linkIndex + " with ID [" + linkID + "] and Text \"" + linkText + "\" has been selected.");
    }

    private void AddToBarList(ItemViewModel vm)
    {
        // With five items the oldest is removed before adding, so the count stays at 5.
        if (this.ViewModelList.Count >= 5)
        {
            this.ViewModelList.RemoveAt(0);
        }
        this.ViewModelList.Add(vm);

        this.StartCoroutine(this.ScrollDown());
    }

    private IEnumerator ScrollDown()
    {
        // Waits until the end of the frame so the new row is in place before scrolling; a vertical
        // normalized position of 0 is the bottom of a ScrollRect.
        yield return new WaitForEndOfFrame();
        _ScrollRect.verticalNormalizedPosition = 0;
        
    }

    private IEnumerator BarMessageQueue()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            // Only one message moves per tick, so bursts are spread out rather than shown at once.
            if (_barCache.Count > 0)
            {
                var first = _barCache[0];
                this.AddToBarList(first);
                _barCache.RemoveAt(0);
            }
        }
    }

    public class ItemViewModel : BindableObject
    {
        public ItemViewModel(ChatChannelTypeCode channelTypeCode, ObjectId id, string playerName, string content)
        {
            Id = id;
            PlayerName = playerName;
            if (!string.IsNullOrEmpty(playerName))
            {
                // The leading spaces and the cyan rich-text color tag come before the content; an
                // empty or null name leaves an empty colored tag.
                Content = "         <color=#00FFF8FF>[" + playerName + "]</color> " + content;
            }
            else
            {
                Content = "         <color=#00FFF8FF></color> " + content;
            }

            ChatChannel = channelTypeCode;
        }

        ObjectId _id;

        public ObjectId Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        string _playerName;

        public string PlayerName
        {
            get => _playerName;
            set => SetProperty(ref _playerName, value);
        }

        string _content;

        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        ChatChannelTypeCode _chatChannel;

        public ChatChannelTypeCode ChatChannel
        {
            get => _chatChannel;
            set => SetProperty(ref _chatChannel, value);
        }
    }
}
