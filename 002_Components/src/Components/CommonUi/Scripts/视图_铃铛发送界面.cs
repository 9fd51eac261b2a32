/*
 * Holds a bound Content text and sends it to the server as a 千里传音 operation event when 点击确定发送 is
 * called. OnOpenConfirmPanelEvent reads parameter 1 and shows the view, and the enable/disable
 * hooks register no listeners.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;

using Peppermint.DataBinding;
using Object = UnityEngine.Object;

namespace Components.CommonUi.Scripts
{
    public class 视图_铃铛发送界面 : BaseViewModel<视图_铃铛发送界面>
    {
        private void OnEnable()
        {
        }

        private void OnDisable()
        {

        }

        protected void OnOpenConfirmPanelEvent(EventData e)
        {
            string buttonAction;
            GameUtils.TryReadDic(e.Parameters, 1, out buttonAction);//获取buttonAction
            View.Show(false);
        }
        private string _content;
        public string Content { get => _content; set => this.SetProperty(ref _content, value); }

        public void 点击确定发送()
        {
            // Sends the backing field that the Content setter updates; the view stays open after
            // sending.
            NetworkFactory.SendOperationEvent(OperationEventCode.千里传音, _content);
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
