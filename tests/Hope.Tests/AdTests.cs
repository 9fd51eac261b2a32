using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Stubs.GameServer;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    [Collection("client")]
    public class AdTests
    {
        readonly ClientFixture client;

        public AdTests(ClientFixture client) => this.client = client;

        [Fact]
        public void RewardedAd_WatchedToItsEnd_ClaimsTheRewardAndShowsProgress_AnotherWhilePendingIsRefused()
        {
            client.EnterLevel();
            int watched = AdFunctionScriptOld.Instance.WatchedCount, claims = client.SentEvents(3118).Count();
            var progress = new Dictionary<byte, object> { [1] = 5, [2] = 1, [3] = 10 };
            var ad = client.Push((SubEventCode.福利_加载聚合广告, new Dictionary<byte, object> { [1] = "unit-1" }), (SubEventCode.福利_展示聚合广告, new Dictionary<byte, object>()));
            client.WithEvents(new Dictionary<short, Reply> { [3119] = client.Push((SubEventCode.福利_观看广告进度, progress)), [3122] = ad }, () =>
            {
                var view = 视图_浏览广告.Instance;
                view.View.Show();
                ClientFixture.Until(() => view.MaxAmount == 10);
                Assert.Equal((5, 1), (view.Price, view.FinishAmount));

                progress[2] = 2;
                client.Replies.Events[3119] = client.Push((SubEventCode.福利_观看广告进度, progress));
                view.浏览广告();
                ClientFixture.Until(() => 视图_浏览广告.HasPendingAward);
                Assert.Equal("unit-1", PangleManager.UnitId);
                Assert.Equal(watched + 1, AdFunctionScriptOld.Instance.WatchedCount);
                view.浏览广告();
                Assert.Equal("结果验证中，大约需要1-3秒,请稍后,奖励马上发放。", ClientFixture.LastBubble);

                ClientFixture.Until(() => view.FinishAmount == 2);
                Assert.Equal("奖励已发放(谢谢您的支持~)", ClientFixture.LastBubble);
                Assert.False(视图_浏览广告.HasPendingAward);
                Assert.Equal(claims + 1, client.SentEvents(3118).Count());
            });
        }

        [Fact]
        public void AdPrivilege_ListsRewardsAndClaimsOne_TheCrystalLightsTheDock()
        {
            client.EnterLevel();
            var item = new Dictionary<byte, object> { [(byte)ItemParameter.Id] = 7, [(byte)ItemParameter.Name] = "累充10元", [(byte)ItemParameter.Icon] = "icon", [(byte)ItemParameter.Status] = (byte)TotalPayItemStatus.可领取 };
            var info = client.Push((SubEventCode.Addiction_Privilege_Info, new Dictionary<byte, object>
            {
                [(byte)ParameterCode.List] = new[] { item }, [(byte)ParameterCode.Param] = 2, [(byte)ParameterCode.Param2] = 5,
            }), (SubEventCode.Event_TotalPayDiscover, new Dictionary<byte, object> { [1] = (byte)3 }));
            client.WithEvents(new Dictionary<short, Reply> { [(short)OperationEventCode.Addiction_Privilege] = info }, () =>
            {
                var view = 视图_广告特权.Instance;
                view.View.Show();
                ClientFixture.Until(() => view.ItemList.Count == 1 && view.ShowParticle);
                Assert.Equal(("累充10元", TotalPayItemStatus.可领取, 2, 5), (view.ItemList[0].Name, view.ItemList[0].Status, view.TodayAmount, view.TotalAmount));
                Assert.Equal((byte)3, view.奖励倍数);
                Assert.True(视图_Dock.Instance.显示每日特权粒子);

                view.ItemList[0].ClickCommand.Execute();
                ClientFixture.Until(() => client.SentCount(OperationEventCode.IAP_TotalPay_Take) > 0);
                Assert.Equal(7, client.Game.Received.Last(r => r.Parameters.TryGetValue((byte)ParameterCode.SubOperationCode, out var c) && Convert.ToInt16(c) == (short)OperationEventCode.IAP_TotalPay_Take).Parameters[1]);
            });
        }

        [Fact]
        public void OfficialAd_CountsDownTenSecondsThenOffersTheReward()
        {
            client.EnterLevel();
            int claims = client.SentCount(OperationEventCode.福利_领取奖励);
            client.WithEvents(new Dictionary<short, Reply> { [(short)OperationEventCode.货币_更新] = client.Push((SubEventCode.福利_弹出官方广告, new Dictionary<byte, object>())) }, () =>
            {
                // The server pushes the ad; here it rides on the answer to a request the client sends.
                NetworkFactory.SendOperationEvent(OperationEventCode.货币_更新);
                var view = 视图_官方广告.Instance;
                ClientFixture.Until(() => view.View.IsVisible);
                Assert.True(view.ShowSecond);
                Assert.False(view.ShowReceive);
                ClientFixture.Until(() => view.ShowReceive, 30);
                Assert.Equal(0, view.Second);
                Assert.True(Time.time >= 10);

                view.领取奖励();
                ClientFixture.Until(() => client.SentCount(OperationEventCode.福利_领取奖励) == claims + 1);
                Assert.False(view.View.IsVisible);
            });
        }
    }
}
