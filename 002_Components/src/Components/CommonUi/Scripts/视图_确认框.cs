/*
 * A confirm panel used in two ways. Either the server opens it through an event and receives the
 * answer as a 确认框 operation, or client code opens it with OpenConfirm and a callback. OpenConfirm
 * stores the callback; Accept runs it, or sends true to the server when none was given. Refuse
 * always sends false to the server, however the panel was opened.
 */
using Hope.Common.Code;
using MoreMountains.TopDownEngine;
using Peppermint.DataBinding;
using System;
using UnityEngine;

namespace Components.CommonUi.Scripts
{
    //这个是咱们自己业务用的弹窗。各路弹框尽量按照页面需求来划分，比如面向服务器和客户端
    public class 视图_确认框 : BaseViewModel<视图_确认框>
    {
        /// <summary>
        /// Replaced on every OpenConfirm, and the event path sets it to null. A server request that
        /// arrives while a client confirm is open therefore discards the client callback.
        /// </summary>
        public Action ClientAcceptAction;

        private string _message = "确认吗?";

        private string _title;

        private void OnEnable()
        {
            NetworkFactory.AddEventListener(EventCode.Self_OpenConfirmPanel, OnOpenConfirmPanelEvent);
        }

        private void OnDisable()
        {
            NetworkFactory.RemoveEventListener(EventCode.Self_OpenConfirmPanel, OnOpenConfirmPanelEvent);
        }

        /// <summary>
        /// Hides before acting, so the callback runs with the panel already hidden.
        /// </summary>
        public void Accept()
        {
            View.Hide();
            Debug.LogFormat("你点击了接受按钮");
            if (ClientAcceptAction == null) //这个是面向服务器的
            {
                NetworkFactory.SendOperation(OperationCode.确认框, true);
            }
            else //面向客户端
            {
                ClientAcceptAction();
            }
        }
        public void Refuse()
        {
            View.Hide();
            Debug.LogFormat("你点击了拒绝按钮");
            NetworkFactory.SendOperation(OperationCode.确认框, false);
        }
        /// <summary>
        /// Keys 1 and 2 carry the message and the title; passing a null action marks this as a
        /// server-driven confirm.
        /// </summary>
        protected void OnOpenConfirmPanelEvent(ExitGames.Client.Photon.EventData e)
        {
            GameUtils.TryReadDic(e.Parameters, 1, out string message);
            GameUtils.TryReadDic(e.Parameters, 2, out string title);

            OpenConfirm(title, message, null);
        }

        public void OpenConfirm(string title, string message, Action action)
        {
            ClientAcceptAction = action;
            Message = message;
            //等Message改变事件发生后，再更改Title来触发视图的显示
            Title = title;
            View.Show();
        }
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        private ICommand _acceptCommand;
        public ICommand AcceptCommand
        {
            get { return _acceptCommand; }
            set { SetProperty(ref _acceptCommand, value); }
        }
        private ICommand _refuseCommand;
        public ICommand RefuseCommand
        {
            get { return _refuseCommand; }
            set { SetProperty(ref _refuseCommand, value); }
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
    }
}
