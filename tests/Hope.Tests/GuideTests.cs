using System.Collections.Generic;
using System.Linq;
using Hope.Stubs.GameServer;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Hope.Tests
{
    [Collection("client")]
    public class GuideTests
    {
        readonly ClientFixture client;

        public GuideTests(ClientFixture client) => this.client = client;

        /// <summary>
        /// Parameter 1 of each sent guide event is the guide id; Convert accepts whatever integer
        /// type it was boxed as.
        /// </summary>
        List<short> Sent(OperationEventCode code) => client.SentEvents((short)code).Select(r => System.Convert.ToInt16(r.Parameters[1])).ToList();

        /// <summary>
        /// In the level, the heroes view's prefab holds the button of guide 200; showing the view asks the server
        /// for guide 200, which answers with the 新手指引 sub-event for guideId.
        /// </summary>
        Button OpenHeroesGuide(short guideId, bool enter = true)
        {
            if (enter) client.EnterLevel();
            var button = 视图_武将.Instance.GetComponentsInChildren<GuideButton>().Single(b => b.GuideId == 200).GetComponent<Button>();
            var code = (short)OperationEventCode.新手指引_操作请求指引;
            // The old reply is kept so the finally can restore it, or remove the stub when none
            // existed, leaving later tests as they were.
            client.Replies.Events.TryGetValue(code, out var old);
            client.Replies.Events[code] = new Reply { Events = { client.Replies.SubEvent((short)SubEventCode.新手指引, new Dictionary<byte, object> {
                { 1, guideId }, { 2, (byte)GuideItemPosition.上方 }, { 3, "点击武将" }, { 4, "" }, { 5, "" }, { 6, "按钮" }, { 7, true }, { 8, "" } }) } };
            try
            {
                // Counted first so the wait below sees this show's request, not an earlier one.
                int asked = Sent(OperationEventCode.新手指引_操作请求指引).Count;
                视图_武将.Instance.View.Show();
                ClientFixture.Until(() => Sent(OperationEventCode.新手指引_操作请求指引).Count > asked);
                Assert.Equal(200, Sent(OperationEventCode.新手指引_操作请求指引).Last());
                // Waits until the pushed guide has been applied.
                ClientFixture.Until(() => GuideManager.Instance.GuideId == guideId);
            }
            finally
            {
                if (old == null) client.Replies.Events.Remove(code); else client.Replies.Events[code] = old;
            }
            return button;
        }

        [Fact]
        public void Guide_TheServersGuideHighlightsItsButtonAndIKnowAndSkipAreSent()
        {
            var button = OpenHeroesGuide(200);
            var mask = RectGuidanceController.Instance;
            Assert.Same(button.transform, mask.Target);
            Assert.True(mask.Highlight.gameObject.activeSelf);
            // The highlight takes the button's size.
            Assert.Equal(new Vector2(80, 40), mask.Highlight.sizeDelta);
            Assert.Equal("点击武将", 新手指引.Instance.Message);
            Assert.True(新手指引.Instance.ForceClickTarget);
            // The 上方 position gives the text container a top-centre pivot.
            Assert.Equal(new Vector2(0.5f, 1f), mask.TextContainer.pivot);

            // Clicking the highlighted button is "我知道了": the id goes to the server and the mask clears.
            int known = Sent(OperationEventCode.新手指引_操作我知道了).Count;
            button.onClick.Invoke();
            ClientFixture.Until(() => Sent(OperationEventCode.新手指引_操作我知道了).Count > known);
            Assert.Equal(200, Sent(OperationEventCode.新手指引_操作我知道了).Last());
            Assert.Null(mask.Target);
            Assert.Equal("", 新手指引.Instance.Message);
            Assert.False(mask.Highlight.gameObject.activeSelf);

            // Shown again, the player skips the tutorial instead.
            GuideManager.Instance.ShowGuide(200, GuideItemPosition.中间, "再看", "", "");
            int skipped = Sent(OperationEventCode.新手指引_操作跳过教程).Count;
            GuideManager.Instance.跳过教程();
            ClientFixture.Until(() => Sent(OperationEventCode.新手指引_操作跳过教程).Count > skipped);
            Assert.Equal(200, Sent(OperationEventCode.新手指引_操作跳过教程).Last());
            Assert.Null(mask.Target);
        }

        [Fact]
        public void Guide_WithNoGuideNothingIsSentAndAnUnregisteredButtonShowsNothing()
        {
            client.EnterLevel();
            int known = Sent(OperationEventCode.新手指引_操作我知道了).Count, skipped = Sent(OperationEventCode.新手指引_操作跳过教程).Count;
            GuideManager.Instance.我知道了();
            GuideManager.Instance.跳过教程();
            // A later request arrives after anything sent before it.
            int asked = Sent(OperationEventCode.新手指引_操作请求指引).Count;
            // This request is sent after the two calls above. Once it has arrived, unchanged
            // counts mean those calls sent nothing.
            GuideManager.ShowGuide(5);
            ClientFixture.Until(() => Sent(OperationEventCode.新手指引_操作请求指引).Count > asked);
            Assert.Equal(known, Sent(OperationEventCode.新手指引_操作我知道了).Count);
            Assert.Equal(skipped, Sent(OperationEventCode.新手指引_操作跳过教程).Count);

            // Guide 999 reaches the manager, but no button carries that id, so no target or
            // message is set.
            OpenHeroesGuide(999, enter: false);
            Assert.Null(RectGuidanceController.Instance.Target);
            Assert.True(string.IsNullOrEmpty(新手指引.Instance.Message));
        }

        [Fact]
        public void Guide_TheQuestBarGuideHighlightsTheButtonOfTheQuestRowItNames()
        {
            // Once the client reports its progress two quests are pushed, then a guide of the 任务栏 kind naming the 主线 quest.
            var pushed = client.Push((SubEventCode.刷新任务栏, new Dictionary<byte, object> { { 1, (byte)3 }, { 2, (byte)0 }, { 3, "拜见村长" }, { 4, "" }, { 5, true }, { 6, "主线" } }),
                (SubEventCode.刷新任务栏, new Dictionary<byte, object> { { 1, (byte)4 }, { 2, (byte)0 }, { 3, "清理山贼" }, { 4, "" }, { 5, true }, { 6, "支线" } }),
                (SubEventCode.新手指引, new Dictionary<byte, object> {
                    { 1, (short)7 }, { 2, (byte)GuideItemPosition.中间 }, { 3, "点击任务" }, { 4, "" }, { 5, "" }, { 6, "任务栏" }, { 7, false }, { 8, "主线" } }));
            // The quests and the guide come in the reply to the progress report, after the level
            // has loaded.
            client.WithEvents(new Dictionary<OperationEventCode, Reply> { { OperationEventCode.进度通知, pushed } }, () =>
            {
                client.EnterLevel();
                ClientFixture.Until(() => RectGuidanceController.Instance.Target != null);
                var row = 视图_任务栏.Instance.ItemList.Single(i => i.ActivityName == "主线");
                Assert.Same(row.ButtonRect, RectGuidanceController.Instance.Target);
                Assert.Equal("点击任务", 新手指引.Instance.Message);

                // The row now carries the guide's button: pressing it is "我知道了" for guide 7.
                int known = Sent(OperationEventCode.新手指引_操作我知道了).Count;
                row.Rect.GetComponent<Button>().OnPointerClick(null);
                ClientFixture.Until(() => Sent(OperationEventCode.新手指引_操作我知道了).Count > known);
                Assert.Equal(7, Sent(OperationEventCode.新手指引_操作我知道了).Last());
            });
        }
    }
}
