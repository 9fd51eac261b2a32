/*
 * Shows a one-button alert whose text comes either from a network event or from a direct Show
 * call. Both paths set an empty Title, then Message, then the real Title, and then show the view,
 * so the Title change always follows the Message change. Accept only hides the panel and logs;
 * nothing is sent back.
 */
using Hope.Common.Code;
using MoreMountains.TopDownEngine;
using Peppermint.DataBinding;
using UnityEngine;

namespace Components.CommonUi.Scripts
{
    public class 视图_提示框 : BaseViewModel<视图_提示框>
    {
        private string _message = "确认吗?";

        private string _title;
        private bool _showQQ;

        private void OnEnable()
        {
            // The alert event is received only while the component is enabled.
            NetworkFactory.AddEventListener(EventCode.Self_OpenAlertPanel, OnOpenAlertPanelEvent);
        }

        private void OnDisable()
        {
            NetworkFactory.RemoveEventListener(EventCode.Self_OpenAlertPanel, OnOpenAlertPanelEvent);
        }

        public void Accept()
        {
            View.Hide();
            Debug.LogFormat("你点击了接受按钮");
        }

        /// <summary>
        /// Keys 1 to 3 carry the message, the title and the value for ShowQQ.
        /// </summary>
        protected void OnOpenAlertPanelEvent(ExitGames.Client.Photon.EventData e)
        {
            GameUtils.TryReadDic(e.Parameters, 1, out string message);
            GameUtils.TryReadDic(e.Parameters, 2, out string title);
            GameUtils.TryReadDic(e.Parameters, 3, out bool showQQ);
            ShowQQ = showQQ;
            //先清掉有可能非法的值
            Title = "";
            Message = message;
            //等Message改变事件发生后，再更改Title来触发视图的显示
            Title = title;
            View.Show();
        }
        /// <summary>
        /// Follows the same sequence as the event path but leaves ShowQQ as the last event set it.
        /// </summary>
        public void Show(string title, string message)
        {
            // Resetting Title to empty first means the later assignment is a real change even when
            // the same title is shown twice in a row.
            Title = "";
            Message = message;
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
        public bool ShowQQ
        {
            get { return _showQQ; }
            set { SetProperty(ref _showQQ, value); }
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
