using System;
using System.Collections.Generic;
using System.Linq;
using Components.CommonUi.Scripts;
using Hope.Example;
using LeanCloud.Storage;
using TapTap.Bootstrap;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    /// <summary>The ad-points leaderboard game, its scene as the host holds it, the ad server stand-in on 127.0.0.1.</summary>
    [Collection("client")]
    public class AdPointsGameTests : IDisposable
    {
        readonly ClientFixture client;

        public AdPointsGameTests(ClientFixture client) => this.client = client;

        /// <summary>
        /// The signed-in user is static. Clearing it after each test lets the next one start with
        /// nobody signed in.
        /// </summary>
        public void Dispose() => TDSUser.SignedIn = null;

        static TTGameManager Game => TTGameManager.Instance;

        static TDSUser User(string nickname, double? score = null)
        {
            // A fresh name per user keeps this test's rows apart from other tests' on the shared
            // leaderboard and server log.
            var user = new TDSUser { Username = "tt-" + Guid.NewGuid().ToString("N") };
            user["nickname"] = nickname;
            // The score is written to the "world" statistic only when given. Wait blocks until the
            // write is done.
            if (score != null) LCLeaderboard.UpdateStatistics(user, new Dictionary<string, double> { ["world"] = score.Value }, true).Wait();
            return user;
        }

        /// <summary>The game's scene with this TapTap user signed in (none: nobody), past the ad cooldown of an earlier test.</summary>
        void StartGame(TDSUser user)
        {
            TDSUser.SignedIn = user;
            client.Start(scene: Host.TTGameSceneName);
            ClientFixture.Until(() => Game != null && TTTapManager.Instance != null);
            EngineHost.RunFrame();
            TTAdManager.LastShowAt = DateTime.Now.AddMinutes(-10);
        }

        static void Seconds(float seconds)
        {
            // The loop steps in half-second frames, so 20 seconds is 40 frames.
            for (float t = 0; t < seconds; t += 0.5f) EngineHost.RunFrame(0.5f);
        }

        [Fact]
        public void SignedIn_AWatchedAdsPointsGoOnTheWorldLeaderboard_AndThePopupShowsThem()
        {
            // The rival's 1,000,000 outranks the 120 one ad earns.
            var rival = User("对手", 1_000_000);
            var me = User("小明");
            new LCObject("app_config") { ["key"] = "guide_content", ["value"] = "看广告涨手机战力" }.Save();
            StartGame(me);
            ClientFixture.Until(() => Game.IsLogin && Game.ShowGuide);
            Assert.Equal("看广告涨手机战力", Game.GuideContent);

            int watched = AdFunctionScriptOld.Instance.WatchedCount;
            TTAdManager.Instance.加载广告();
            ClientFixture.Until(() => Game.ItemList.Any(r => r.IsMe));
            Assert.Equal(watched + 1, AdFunctionScriptOld.Instance.WatchedCount);
            var mine = Game.ItemList.Single(r => r.IsMe);
            Assert.Equal((120L, "小明"), (mine.Score, mine.Username));
            Assert.True(Game.ItemList.Single(r => r.Username == "对手").Rank < mine.Rank);
            Assert.False(Game.LoadingAd);
            Assert.Equal(("恭喜", "手机战力+120"), (视图_礼物提示框.Instance.Title, 视图_礼物提示框.Instance.ItemList.Last().Content));
            var asked = client.Ads.Received.Where(r => r.Contains(me.Username)).ToList();
            // Two requests are made: one for an ad id, then one naming the slot last used.
            Assert.Equal(2, asked.Count);
            Assert.StartsWith("/api/ask/adid?", asked[0]);
            Assert.Contains("last_slot_id=slot-a", asked[1]);
            Assert.Contains("&rid=", asked[1]);

            TTTapManager.Instance.一键发布();
            // Capturing is set synchronously, and clears once the moment is published.
            Assert.True(Game.Capturing);
            ClientFixture.Until(() => !Game.Capturing);
            var moment = TapTap.Moment.TapMoment.Published.Last();
            Assert.Equal($"我在手机天梯赛中获得了120分，达到了第{mine.Rank}名，有人敢和我比比吗？", moment.Content);
            Assert.True(System.IO.File.Exists(moment.Images.Single()));
        }

        [Fact]
        public void Leaderboard_ShowsAtMostFiveBelowThePlayer_AndANewerVersionAsksForTheUpdate()
        {
            var me = User("榜首", 2_000_000_000);
            // Nine players rank below the player. Only five of them are listed, so the board holds
            // 6 rows.
            for (int i = 0; i < 9; i++) User("玩家" + i, 1_900_000_000 - i);
            new LCObject("app_config") { ["key"] = "version", ["value"] = "2" }.Save();
            new LCObject("app_config") { ["key"] = "update_content", ["value"] = "新版本" }.Save();
            StartGame(me);
            ClientFixture.Until(() => Game.ItemList.Any(r => r.IsMe));
            Assert.Equal(6, Game.ItemList.Count);
            Assert.Equal(5, Game.ItemList.Max(r => r.Rank) - TTGameManager.MyRank);
            Assert.True(Game.ShowUpdate);
            Assert.Equal("新版本", Game.UpdateConfirmContent);
        }

        [Fact]
        public void TheNextAdWaitsOutTheCooldown_AndAStoppedLoadShowsNothing()
        {
            StartGame(User("等待"));
            // A completed video starts the wait, so the next load counts down 60 seconds.
            TTGameManager.Instance.OnVideoComplete("earlier");
            int loaded = AdFunctionScriptOld.Instance.LoadedCount;
            TTAdManager.Instance.加载广告();
            Assert.True(Game.LoadingAd);
            Assert.Equal(60, Game.AdLoadingSecond);
            Seconds(20);
            Assert.Equal(loaded, AdFunctionScriptOld.Instance.LoadedCount);
            // The range allows for the half-second frame steps.
            Assert.InRange(Game.AdLoadingSecond, 39, 41);
            Seconds(15);
            Assert.Equal(loaded + 1, AdFunctionScriptOld.Instance.LoadedCount);

            TTAdManager.Instance.加载广告();
            // Stopping drops the pending load: 40 more seconds load nothing.
            TTAdManager.Instance.停止加载();
            Assert.False(Game.LoadingAd);
            Seconds(40);
            Assert.Equal(loaded + 1, AdFunctionScriptOld.Instance.LoadedCount);
        }

        [Fact]
        public void AdErrors_TryTheNextSlot_ThenGiveUp_AndWithoutTapTapThePointsStayOffTheBoard()
        {
            StartGame(null);
            Assert.False(Game.IsLogin);
            int watched = AdFunctionScriptOld.Instance.WatchedCount;
            PangleManager.UnitId = "slot-a";
            // Error 1 moves on from slot-a to slot-b and plays the ad after a delay.
            Game.OnAdError(1);
            Seconds(6);
            Assert.Equal("slot-b", PangleManager.UnitId);
            Assert.Equal(watched + 1, AdFunctionScriptOld.Instance.WatchedCount);
            Assert.Equal("手机战力+80", 视图_礼物提示框.Instance.ItemList.Last().Content);
            // With nobody signed in, the points are shown but not posted to the board.
            Assert.Empty(Game.ItemList);

            // Set so the test can see the error clear it.
            Game.LoadingAd = true;
            Game.OnAdError(40042);
            Assert.Equal("请求太频繁,请稍后再试", 视图_冒泡消息.Instance.ItemViewModel.Last().Content);
            Assert.False(Game.LoadingAd);
            // Any other code shows the not-found bubble.
            Game.OnAdError(1);
            Assert.Equal("未找到广告,请稍后再试", 视图_冒泡消息.Instance.ItemViewModel.Last().Content);
        }
    }
}
