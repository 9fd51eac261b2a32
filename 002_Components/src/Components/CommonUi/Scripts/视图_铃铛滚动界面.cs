/*
 * Shows incoming 千里传音 broadcasts as a scrolling line. While enabled, it listens for that
 * sub-event, puts "name:content" into MyText, restarts the view and starts a coroutine. The
 * coroutine moves the text with a DOTween local X move from just right of the view to past the
 * left edge of ScrollView, and hides the view when the move completes. It also copies the message
 * into 视图_聊天频道 as a system message. The dot field holds the running tween so that a newer message
 * can cancel it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

using Peppermint.DataBinding;
using UnityEngine.SceneManagement;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using UnityEngine.AddressableAssets;
using Hope.Common.Meta;
using Object = UnityEngine.Object;

namespace Components.CommonUi.Scripts
{
    public class 视图_铃铛滚动界面 : BaseViewModel<视图_铃铛滚动界面>
    {
        public Text MyText;
        public RectTransform ScrollView;
        public float MoveSpeed;
        private static float speed;

        private void OnEnable()
        {
            NetworkFactory.AddSubEventListener(Hope.Common.Code.SubEventCode.千里传音, On千里传音_显示消息);
        }

        private void OnDisable()
        {
            NetworkFactory.RemoveSubEventListener(Hope.Common.Code.SubEventCode.千里传音, On千里传音_显示消息);

        }

        void On千里传音_显示消息(EventData response)
        {
            string 发起人名称;
            string 内容;
            GameUtils.TryReadDic(response.Parameters, 1, out 发起人名称);
            GameUtils.TryReadDic(response.Parameters, 2, out 内容);
            string 显示文本 = 发起人名称 + ":" + 内容;
            // Hiding and then showing restarts the view even while a previous message is still
            // scrolling.
            View.Hide(true);
            View.Show(true);
            this.MyText.text = 显示文本;
            StartCoroutine(开始播放(发起人名称, 内容));
        }
        private DG.Tweening.Core.TweenerCore<UnityEngine.Vector3, UnityEngine.Vector3, DG.Tweening.Plugins.Options.VectorOptions> dot;
        bool show;


        IEnumerator 开始播放(string playerName, string content)
        {
            // Defers reading the rect widths until the end of the frame, after the text set by the
            // handler.
            yield return new WaitForEndOfFrame();
            // Stops any running scroll. A killed DOTween tween does not fire onComplete by
            // default, so the older message cannot hide the view partway through this one.
            dot?.Kill();
            RectTransform rt = MyText.rectTransform;
            Transform trans = MyText.transform;
            var loc = trans.localPosition;
            loc.x = rt.rect.width;
            rt.anchoredPosition = new Vector2(rt.rect.width, loc.y);
            // Positions are set through anchoredPosition but recorded as localPosition, because
            // DOLocalMoveX works in local space. s2 is the end point past ScrollView's left edge,
            // and the text is then put back at the start.
            var s1 = rt.localPosition;
            rt.anchoredPosition = new Vector2(-ScrollView.rect.width, loc.y);
            var s2 = rt.localPosition;
            rt.anchoredPosition = new Vector2(rt.rect.width, loc.y);

            var length = rt.rect.width + ScrollView.rect.width;

            // Duration is distance over MoveSpeed, e.g. text 300 wide, view 600 wide and speed 150
            // give 6 seconds; MoveSpeed must be above zero.
            var time = length / MoveSpeed;
            dot = trans.DOLocalMoveX(s2.x, time);

            dot.onComplete += () =>
            {
                View.Hide(true);
            };
            show = true;


            // Messages from "系统" or with no sender go into chat as the content alone; all others
            // go in as "name:content".
            if (string.IsNullOrEmpty(playerName) || playerName == "系统")
            {
                视图_聊天频道.插入系统消息(content);
            }
            else
            {
                视图_聊天频道.插入系统消息(playerName + ":" + content);

            }
        }



        private string _playerName;
        private string _content;

        public string PlayerName { get => _playerName; set => this.SetProperty(ref _playerName, value); }
        public string Content { get => _content; set => this.SetProperty(ref _content, value); }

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
