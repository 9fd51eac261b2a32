/*
 * Shows an update prompt. The handler stores a message, a URL and an app id, then shows the view,
 * and the update button is offered only when a URL was supplied. UpgradeCommand opens that URL
 * through Application.OpenURL and also calls TapCommon.UpdateGameAndFailToWebInTapTap with the
 * same app id and URL.
 */
using Hope.Common.Code;
using MoreMountains.TopDownEngine;
using Peppermint.DataBinding;
using System.Threading.Tasks;
using TapTap.Common;
using UnityEngine;

namespace Components.CommonUi.Scripts
{
    public class 视图_渠道版更新 : BaseViewModel<视图_渠道版更新>
    {
        private string _message;
        private string _url;
        private string _appId;
        private bool _showUpdateCommand;

        public void Accept()
        {
           View.Hide();
        }

        /// <summary>
        /// Relies on _url and _appId as stored by the latest handled event.
        /// </summary>
        public void UpgradeCommand()
        {
        Debug.LogFormat("开始升级:"+_url);
        Application.OpenURL(_url);
        UpdateApp();
        }

        //TapSDK触发更新
        private async Task UpdateApp() {
            await TapCommon.UpdateGameAndFailToWebInTapTap(_appId, _url);
        }

        protected void On渠道版客户端_提示更新(ExitGames.Client.Photon.EventData e)
        {
            GameUtils.TryReadDic(e.Parameters, 1, out string message);
            GameUtils.TryReadDic(e.Parameters, 2, out string url);
            GameUtils.TryReadDic(e.Parameters, 3, out string appl);
            Message = message;
            _url = url;
            _appId = appl;

            // A null or empty URL hides the update button, leaving Accept as the only way to close
            // the panel.
            if(!string.IsNullOrEmpty(_url)) {
            ShowUpdateCommand = true;
            }else{
            ShowUpdateCommand = false;
            }
            View.Show();
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }


        public bool ShowUpdateCommand
        {
            get { return _showUpdateCommand; }
            set { SetProperty(ref _showUpdateCommand, value); }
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
