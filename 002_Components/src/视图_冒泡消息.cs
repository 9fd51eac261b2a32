/*
 * Keeps an observable list of short pop-up messages for the bound view. Messages arrive through
 * the static ShowMessage, either called directly or from the Event34 network listener, which is
 * registered only while the component is enabled. Each call appends one item and shows the view.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_冒泡消息 : BaseViewModel<视图_冒泡消息>
{
    public ObservableList<MessageViewModel> ItemViewModel { get; set; } = new ObservableList<MessageViewModel>();
    
    public static void Remove(MessageViewModel vm)
    {
        Instance.ItemViewModel.Remove(vm);
    }
    
    private void OnEnable()
    {
        NetworkFactory.AddEventListener(EventCode.Event34, OnOpenMessagePop);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveEventListener(EventCode.Event34, OnOpenMessagePop);
    }

    void OnOpenMessagePop(EventData eventData)
    {
        var message = (string) eventData.Parameters[1];
        // The server text is passed as an argument to a fixed "{0}" format, so braces inside it
        // are not read as format placeholders.
        ShowMessage("{0}", message);
    }

    public static void ShowMessage(string str,params object[] args)
    {
        // Because str always goes through String.Format, callers that want literal braces must
        // double them.
        str = String.Format(str, args);
        var msgVm = new MessageViewModel(str);
        Instance.ItemViewModel.Add(msgVm);
        Instance.View.Show();
        Debug.Log(str);
    }

    protected override void OnStart()
    {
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

    public class MessageViewModel : BindableObject
    {
        public string Content { get; }

        public MessageViewModel(string content)
        {
            this.Content = content;
        }
    }
}
