using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Stubs.GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Hope.Tests
{
    /// <summary>Setup shared by the activity and ranking tests: a client in the level, and event replies.</summary>
    static class InLevel
    {
        /// <summary>Logged in with one character, past the anti-addiction check, in the level scene.</summary>
        public static void Enter(ClientFixture client)
        {
            // Sent returns any earlier match at once, so a request left over from another test
            // would pass as this one's.
            client.Game.Received.Clear(); // a request read later is this test's own
            client.EnterLevel();
        }

        /// <summary>Runs the test with the game server answering the event operation as given, then restores its reply.</summary>
        public static void With(ClientFixture client, Dictionary<short, Reply> replies, Action test) => client.WithEvents(replies, test);

        /// <summary>A reply pushing one sub-event.</summary>
        public static Reply Push(ClientFixture client, short code, Dictionary<byte, object> parameters) =>
            new Reply { Events = { client.Replies.SubEvent(code, parameters) } };

        /// <summary>A reply pushing the server's message pop-up (EventCode.Event34).</summary>
        public static Reply Pop(string text) =>
            new Reply { Events = { new EventData { Code = (byte)EventCode.Event34, Parameters = new Dictionary<byte, object> { { 1, text } } } } };

        /// <summary>The last event operation with this sub-code the client sent, waiting for it.</summary>
        public static OperationRequest Sent(ClientFixture client, short code)
        {
            // The newest match is taken, so a repeated operation is read from its latest request.
            Func<OperationRequest> last = () => client.SentEvents(code).LastOrDefault();
            // This does not wait for a new request: an older matching one satisfies it at once.
            ClientFixture.Until(() => last() != null);
            return last();
        }

        /// <summary>Number of event operations with this sub-code sent so far.</summary>
        public static int Count(ClientFixture client, short code) => client.SentEvents(code).Count();

        public static string LastBubble => ClientFixture.LastBubble;
    }

    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so the shared client and the
    /// static views are not driven by two tests at once.
    /// </summary>
    [Collection("client")]
    public class ActivityTests
    {
        readonly ClientFixture client;

        public ActivityTests(ClientFixture client) => this.client = client;

        /// <summary>
        /// Key 1 is the activity type, which a click sends back. Key 2 shows as Tag1 and key 6 as
        /// the name.
        /// </summary>
        static Dictionary<byte, object> Activity(byte type, string name) => new Dictionary<byte, object>
        {
            { 1, type }, { 2, "每日" }, { 3, "双倍" }, { 4, true }, { 6, name }, { 7, name + ".png" }, { 8, "打怪得经验" },
        };

        [Fact]
        public void ActivityGuide_OpensTheActivitiesAndFindsTheActivityItNames()
        {
            // Liveness is 0, so no reward tier is reached.
            var list = new Dictionary<byte, object> { { 1, new[] { Activity(3, "讨伐"), Activity(4, "押镖") } }, { 2, (byte)0 } };
            // Key 1 is the guide id that ShowGuide opens. Key 8 names the activity the guide
            // points at, and it is in the list.
            var guide = InLevel.Push(client, (short)SubEventCode.新手指引, new Dictionary<byte, object> {
                { 1, (short)7 }, { 2, (byte)GuideItemPosition.上方 }, { 3, "去押镖" }, { 4, "" }, { 5, "" }, { 6, "活动" }, { 7, false }, { 8, "押镖" } });
            // 2700 is the list operation, and its reply pushes a sub-event with the same code.
            InLevel.With(client, new Dictionary<short, Reply> { [2700] = InLevel.Push(client, 2700, list), [(short)OperationEventCode.新手指引_操作请求指引] = guide }, () =>
            {
                InLevel.Enter(client);
                GuideManager.ShowGuide(7);
                // Both conditions are needed: the view can be visible before the list reply has
                // filled it.
                ClientFixture.Until(() => 视图_活动.Instance.View.IsVisible && 视图_活动.Instance.ItemList.Count == 2);
                // The list holds the guide's activity: the guide takes it as its target and its related info is spent.
                ClientFixture.Until(() => GuideManager.RelatedInfo == "");
            });
        }

        [Fact]
        public void DailyActivities_ShowListsThemGoesToOneAndClaimsAReachedLivenessTier()
        {
            // Key 2 is the liveness: 75 reads as progress 0.5. Key 86 is the active-day count.
            var list = new Dictionary<byte, object>
            {
                { 1, new[] { Activity(3, "讨伐"), Activity(250, "新活动") } }, { 2, (byte)75 }, { 81, true }, { 86, (short)4 },
            };
            InLevel.With(client, new Dictionary<short, Reply> { [2700] = InLevel.Push(client, 2700, list) }, () =>
            {
                InLevel.Enter(client);
                GraphNodeLoader.LoadNode("其他", "活动界面");
                ClientFixture.Until(() => 视图_活动.Instance.ItemList.Count == 2);
                var vm = 视图_活动.Instance;
                Assert.Equal(new[] { "讨伐", "新活动" }, vm.ItemList.Select(i => i.Name));
                Assert.Equal("每日", vm.ItemList[0].Tag1);
                Assert.Equal(0.5f, vm.ActivityProgress);
                Assert.Equal((short)4, vm.ActiveDayAmount);
                // 75 reaches tiers 1 and 2; tier 1 was already claimed.
                Assert.Equal(视图_活动.AwardCode.已领取, vm.Reward1Status);
                Assert.Equal(视图_活动.AwardCode.可领取, vm.Reward2Status);
                Assert.Equal(视图_活动.AwardCode.未满足, vm.Reward3Status);

                // A row's click sends 2703 carrying that row's activity type.
                vm.ItemList[0].ClickCommand.Execute();
                Assert.Equal((byte)3, InLevel.Sent(client, 2703).Parameters[1]);
                // A reward button sends 2702 carrying its tier number.
                vm.Reward2Click.Execute();
                Assert.Equal((byte)2, InLevel.Sent(client, 2702).Parameters[1]);

                // An activity the client's table lacks has no detail to show.
                vm.ItemList[1].ShowDetailCommand.Execute();
                Assert.Equal("客户端版本过低,无法查看", InLevel.LastBubble);
            });
        }

        [Fact]
        public void DailyCheckIn_ShowListsTheDaysAndClaimsTodayOrMakesUpAMissedDay()
        {
            // Key 4 is the amount, 100 per day, so day 3 gives 300. Prop 806 is drawn with the
            // silver coin sprite.
            Dictionary<byte, object> Day(byte day, DailyCheckinStatus status) =>
                new Dictionary<byte, object> { { 1, day }, { 2, (byte)status }, { 3, (short)806 }, { 4, 100 * day } };
            var days = new Dictionary<byte, object>
            {
                { 1, new[] { Day(1, DailyCheckinStatus.已签到), Day(2, DailyCheckinStatus.已漏签), Day(3, DailyCheckinStatus.可领取), Day(4, DailyCheckinStatus.不可用) } },
                { 2, (byte)1 },
            };
            var code = (short)OperationEventCode.福利_签到_奖励列表;
            InLevel.With(client, new Dictionary<short, Reply> { [code] = InLevel.Push(client, code, days) }, () =>
            {
                InLevel.Enter(client);
                视图_每日签到.Instance.View.Show();
                ClientFixture.Until(() => 视图_每日签到.Instance.ViewModelList.Count == 4);
                var vm = 视图_每日签到.Instance;
                Assert.Equal((byte)1, vm.CheckinAmount);
                Assert.Equal(300, vm.ViewModelList[2].Amount);
                Assert.Equal("道具/银币.png", vm.ViewModelList[2].Sprite);

                // A claimable day is claimed with its day number. A missed day is made up with
                // gold bars instead.
                vm.ViewModelList[2].ClickCommand.Execute();
                Assert.Equal((byte)3, InLevel.Sent(client, (short)OperationEventCode.福利_签到_领取).Parameters[1]);
                vm.ViewModelList[1].ClickCommand.Execute();
                Assert.Equal((byte)2, InLevel.Sent(client, (short)OperationEventCode.福利_签到_金条补签).Parameters[1]);
                // A signed or unavailable day sends nothing.
                int sent = client.Game.Received.Count;
                vm.ViewModelList[0].ClickCommand.Execute();
                vm.ViewModelList[3].ClickCommand.Execute();
                Assert.Equal(sent, client.Game.Received.Count);
                // The milestone buttons claim their rewards.
                vm.Milestone1Command.Execute();
                // Sent only waits for the request here, because a milestone claim carries no
                // parameter worth checking.
                InLevel.Sent(client, (short)OperationEventCode.福利_签到_里程碑1);
                vm.Milestone2Command.Execute();
                InLevel.Sent(client, (short)OperationEventCode.福利_签到_里程碑2);
            });
        }

        [Fact]
        public void GiftCode_SubmitSendsTheTypedCodeAndShowsTheServersAnswer()
        {
            InLevel.With(client, new Dictionary<short, Reply> { [(short)OperationEventCode.礼包码兑换] = InLevel.Pop("兑换成功") }, () =>
            {
                InLevel.Enter(client);
                视图_礼包码.Instance.View.Show();
                // The code is set on the view model directly rather than typed into the field.
                视图_礼包码.Instance.RefCode = "HOPE2026";
                视图_礼包码.Instance.SubmitCommand.Execute();
                Assert.Equal("HOPE2026", InLevel.Sent(client, (short)OperationEventCode.礼包码兑换).Parameters[1]);
                // The first answer is waited for, so the second bubble cannot be mistaken for it.
                ClientFixture.Until(() => InLevel.LastBubble == "兑换成功");
                // An answer holding braces is shown as sent, not read as a format.
                client.Replies.Events[(short)OperationEventCode.礼包码兑换] = InLevel.Pop("活动{双倍}开启");
                视图_礼包码.Instance.SubmitCommand.Execute();
                ClientFixture.Until(() => InLevel.LastBubble == "活动{双倍}开启");
            });
        }

        /// <summary>
        /// Key 1 is the won slot id. Key 2 is the prize pop-up's items, so 5 of prop 802 shows as
        /// amount 5.
        /// </summary>
        static Reply Lottery(ClientFixture client, short code, int lotteryId) => InLevel.Push(client, code, new Dictionary<byte, object>
        {
            { 1, lotteryId }, { 2, new object[] { new IntIntItem { Id = 802, V = 5 } } }, { 3, new object[0] },
        });

        /// <summary>The lottery view shown with a wheel of the given slots (ids 101 on; ten by default) and a log of two wins.</summary>
        void ShowWheel(int slots = 10)
        {
            InLevel.Enter(client);
            视图_福利抽奖.Instance.View.Show();
            // The slots and the log come from separate replies, so both counts are waited for.
            ClientFixture.Until(() => 视图_福利抽奖.Instance.LotteryItemList.Count == slots && 视图_福利抽奖.Instance.LogList.Count == 2);
        }

        /// <summary>
        /// Key 1 is the price and key 5 the free flag. Slot ids run from 101, so a won id N selects
        /// row N − 101.
        /// </summary>
        Dictionary<short, Reply> WheelReplies(int wonId, int slots = 10) => new Dictionary<short, Reply>
        {
            [(short)OperationEventCode.福利_抽奖_奖品列表] = InLevel.Push(client, (short)SubEventCode.福利_抽奖_奖品列表, new Dictionary<byte, object>
            {
                { 1, 20 }, { 2, 3 }, { 5, true },
                { 3, Enumerable.Range(101, slots).Select(id => new Dictionary<byte, object> { { 1, id }, { 2, (short)802 } }).ToArray() },
            }),
            [(short)OperationEventCode.福利_抽奖_中奖记录] = InLevel.Push(client, (short)SubEventCode.福利_抽奖_中奖记录,
                new Dictionary<byte, object> { { 1, new[] { "甲抽中元宝", "乙抽中元宝" } } }),
            [(short)OperationEventCode.福利_抽奖] = Lottery(client, (short)SubEventCode.福利_抽奖, wonId),
            [(short)OperationEventCode.福利_抽奖_十连抽] = Lottery(client, (short)SubEventCode.福利_抽奖_十连抽, wonId),
        };

        [Fact]
        public void Lottery_ADrawTurnsTheWheelToThePrizeWonAndShowsIt()
        {
            // The won id 104 is the fourth slot, row 3.
            InLevel.With(client, WheelReplies(104), () =>
            {
                ShowWheel();
                var vm = 视图_福利抽奖.Instance;
                Assert.Equal(20, vm.Price);
                Assert.True(vm.Free);
                Assert.Equal("元宝", vm.LotteryItemList[0].Name);
                // The log shows newest first: the second entry sent is on top.
                Assert.Equal("乙抽中元宝", vm.LogList[0].Log);

                vm.BuySingleCommand.Execute();
                // Parameter 1 is the auto-buy flag, false until AutoBuyCommand is run.
                Assert.Equal(false, InLevel.Sent(client, (short)OperationEventCode.福利_抽奖).Parameters[1]);
                ClientFixture.Until(() => vm.LotteryItemList[3].Selected && 视图_获得道具提示.Instance.View.IsVisible);
                Assert.Equal(5, 视图_获得道具提示.Instance.ViewModelList.Single().Amount);
                // The wheel stops with exactly one slot selected, not a trail of them.
                Assert.Single(vm.LotteryItemList, i => i.Selected);
            });
        }

        [Fact]
        public void Lottery_AWheelOfEightPrizesStopsOnThePrizeWon()
        {
            // With eight slots, the won id 106 is row 5.
            InLevel.With(client, WheelReplies(106, slots: 8), () =>
            {
                ShowWheel(slots: 8);
                var vm = 视图_福利抽奖.Instance;
                vm.BuySingleCommand.Execute();
                ClientFixture.Until(() => vm.LotteryItemList[5].Selected && 视图_获得道具提示.Instance.View.IsVisible);
                Assert.Single(vm.LotteryItemList, i => i.Selected);
            });
        }

        [Fact]
        public void Lottery_TenDrawsWithAutoBuyAndNoSecondDrawWhileTheWheelTurns()
        {
            InLevel.With(client, WheelReplies(104), () =>
            {
                ShowWheel();
                var vm = 视图_福利抽奖.Instance;
                int singles = InLevel.Count(client, (short)OperationEventCode.福利_抽奖);
                int tens = InLevel.Count(client, (short)OperationEventCode.福利_抽奖_十连抽);
                vm.AutoBuyCommand.Execute();
                vm.BuyTenCommand.Execute();
                Assert.Equal(true, InLevel.Sent(client, (short)OperationEventCode.福利_抽奖_十连抽).Parameters[1]);
                // Any selection means the wheel is turning, so the clicks below land while it
                // runs.
                ClientFixture.Until(() => vm.LotteryItemList.Any(i => i.Selected));
                vm.BuySingleCommand.Execute();
                vm.BuyTenCommand.Execute();
                // Waiting for the stop on row 3 gives the ignored clicks time to have been sent,
                // if they were.
                ClientFixture.Until(() => vm.LotteryItemList[3].Selected);
                // Neither draw sent a request while the wheel turned: singles are unchanged, and
                // tens rose only by the first draw.
                Assert.Equal(singles, InLevel.Count(client, (short)OperationEventCode.福利_抽奖));
                Assert.Equal(tens + 1, InLevel.Count(client, (short)OperationEventCode.福利_抽奖_十连抽));
            });
        }

        [Fact]
        public void Lottery_AWinPushedLaterGoesOnTopOfTheLogAndACumulativeRewardIsClaimed()
        {
            var replies = WheelReplies(104);
            // Key 2 is the total paid (120). Each row carries an id, a title, props and a status.
            replies[(short)OperationEventCode.福利_抽奖_累充列表] = InLevel.Push(client, (short)SubEventCode.福利_抽奖_累充列表, new Dictionary<byte, object>
            {
                { 1, new[] { new Dictionary<byte, object> { { 1, (byte)2 }, { 2, "累充100" }, { 3, new object[] { new IntIntItem { Id = 802, V = 50 } } }, { 4, (byte)TotalPayItemStatus.可领取 } } } },
                { 2, 120 },
            });
            // The claim's reply is a log addition rather than a claim result, so the test sees the
            // pushed win go on top.
            replies[(short)OperationEventCode.福利_抽奖_累充领取] = InLevel.Push(client, (short)SubEventCode.福利_抽奖_中奖记录_添加,
                new Dictionary<byte, object> { { 1, "丙抽中元宝" } });
            InLevel.With(client, replies, () =>
            {
                ShowWheel();
                var vm = 视图_福利抽奖.Instance;
                vm.查看累充();
                ClientFixture.Until(() => vm.TotalPayItemList.Count == 1);
                Assert.Equal(120, vm.TotalPay);
                Assert.Equal(50, vm.TotalPayItemList[0].PropList.Single().Amount);
                vm.TotalPayItemList[0].ClickCommand.Execute();
                Assert.Equal((byte)2, InLevel.Sent(client, (short)OperationEventCode.福利_抽奖_累充领取).Parameters[1]);
                ClientFixture.Until(() => vm.LogList.Count == 3);
                Assert.Equal(new[] { "丙抽中元宝", "乙抽中元宝", "甲抽中元宝" }, vm.LogList.Select(l => l.Log));
            });
        }

        [Fact]
        public void LevelGiftPacks_ShowListsThePacksWithTheRemindedOneRingedAndClaimsOne()
        {
            Dictionary<byte, object> Pack(short id, string name, bool received) => new Dictionary<byte, object>
            {
                { 1, id }, { 2, name }, { 3, received }, { 4, new object[] { new IntIntItem { Id = 806, V = 1000 }, new IntIntItem { Id = 1, V = 1 } } },
            };
            // The reminder names level 20, so only the 20 pack gets the red ring.
            var list = new Reply { Events =
            {
                client.Replies.SubEvent((short)SubEventCode.D_等级礼包_礼包提醒_3435, new Dictionary<byte, object> { { 1, (short)20 } }),
                client.Replies.SubEvent((short)SubEventCode.C_等级礼包_礼包列表_3428, new Dictionary<byte, object>
                    { { 1, new[] { Pack(10, "10级礼包", true), Pack(20, "20级礼包", false) } } }),
            } };
            var replies = new Dictionary<short, Reply>
            {
                [(short)OperationEventCode.C_等级礼包_礼包列表_3428] = list,
                [(short)OperationEventCode.C_等级礼包_领取礼包_3429] = InLevel.Push(client, (short)SubEventCode.C_等级礼包_领取礼包_3429,
                    new Dictionary<byte, object> { { 1, (short)20 } }),
            };
            InLevel.With(client, replies, () =>
            {
                InLevel.Enter(client);
                var vm = 视图_等级礼包.Instance;
                vm.View.Show();
                ClientFixture.Until(() => vm.ViewModelList.Count == 2);
                Assert.Equal(new[] { true, false }, vm.ViewModelList.Select(p => p.Received));
                Assert.Equal(new[] { false, true }, vm.ViewModelList.Select(p => p.ShowRedRing));
                // Only props the client's table knows are shown.
                Assert.Equal(1000, vm.ViewModelList[1].PropList.Single().Amount);

                // The ring clears on click, before the server's answer arrives.
                vm.ViewModelList[1].ClickCommand.Execute();
                Assert.False(vm.ViewModelList[1].ShowRedRing);
                Assert.Equal((short)20, InLevel.Sent(client, (short)OperationEventCode.C_等级礼包_领取礼包_3429).Parameters[1]);
                // Received turns true only from the pushed claim reply.
                ClientFixture.Until(() => vm.ViewModelList[1].Received);
            });
        }

        [Fact]
        public void Funds_TheWelfareAndGrowthFundsListTheirRowsAndSendClaimsAndPurchasesToTheGameServer()
        {
            // Key 1 is the level, which a claim sends back. Key 2 is the crystal and key 3 the
            // status.
            Dictionary<byte, object> Level(int level, int crystal, TotalPayItemStatus status) =>
                new Dictionary<byte, object> { { 1, level }, { 2, crystal }, { 3, (byte)status } };
            Dictionary<byte, object> Fund(byte id, string name) => new Dictionary<byte, object>
                { { 1, id }, { 2, 1000 }, { 3, 10 }, { 4, 40 }, { 5, 1200 }, { 6, 20 }, { 7, 80 }, { 8, 200 }, { 9, name } };
            var replies = new Dictionary<short, Reply>
            {
                [(short)OperationEventCode.LevelUpAward] = InLevel.Push(client, (short)SubEventCode.LevelUpAward, new Dictionary<byte, object>
                    { { 1, true }, { 2, 3 }, { 3, new[] { Level(30, 100, TotalPayItemStatus.可领取), Level(40, 200, TotalPayItemStatus.未达到) } } }),
                [(short)OperationEventCode.福利_成长基金_全部信息] = InLevel.Push(client, (short)SubEventCode.福利_成长基金_全部信息,
                    new Dictionary<byte, object> { { 1, new[] { Fund(1, "月基金"), Fund(2, "季基金") } } }),
            };
            InLevel.With(client, replies, () =>
            {
                InLevel.Enter(client);
                var welfare = 视图_福利基金.Instance;
                welfare.View.Show();
                ClientFixture.Until(() => welfare.ItemList.Count == 2);
                Assert.True(welfare.IsFundActive);
                Assert.Equal(3, welfare.RemainAmount);
                Assert.Equal((100, TotalPayItemStatus.可领取), (welfare.ItemList[0].Crystal, welfare.ItemList[0].Status));
                welfare.ItemList[0].ClickCommand.Execute();
                Assert.Equal(30, InLevel.Sent(client, (short)OperationEventCode.领取福利基金).Parameters[1]);
                welfare.购买基金();
                InLevel.Sent(client, (short)OperationEventCode.购买基金);

                var growth = 视图_成长基金.Instance;
                growth.View.Show();
                ClientFixture.Until(() => growth.ItemList.Count == 2);
                Assert.Equal("季基金", growth.ItemList[1].FundName);
                Assert.Equal(200, growth.ItemList[0].MonthReturn); // the month's return less the price
                growth.ItemList[1].BuyCommand.Execute();
                Assert.Equal((byte)2, InLevel.Sent(client, (short)OperationEventCode.福利_成长基金_购买).Parameters[1]);
                growth.一键领取收益();
                InLevel.Sent(client, (short)OperationEventCode.福利_成长基金_一键领取);
            });
        }

        [Fact]
        public void MonthCard_ShowsItsStatusWithTheCurrentStageMarkedAndSendsClaimAndPurchase()
        {
            Dictionary<byte, object> Stage(byte id, string name) =>
                new Dictionary<byte, object> { { 1, id }, { 2, name }, { 3, name + "奖励" }, { 4, 100 * id } };
            // Key 1 is the current stage: stage 2 is green and the others white. Key 3 is shown as
            // year-month-day.
            var status = new Dictionary<byte, object>
            {
                { 1, (byte)2 }, { 2, 150 }, { 3, new DateTime(2027, 1, 31) }, { 4, true }, { 5, false },
                { 6, new[] { Stage(1, "青铜"), Stage(2, "白银") } },
            };
            var replies = new Dictionary<short, Reply>
            {
                [(short)OperationEventCode.福利_月卡状态] = InLevel.Push(client, (short)SubEventCode.福利_月卡状态, status),
            };
            InLevel.With(client, replies, () =>
            {
                InLevel.Enter(client);
                var vm = 视图_超级月卡.Instance;
                vm.View.Show();
                ClientFixture.Until(() => vm.MonthItemList.Count == 2);
                // The player id comes from the hero, not from the status event.
                Assert.Equal(HeroManager.PlayerId, vm.PlayerId);
                Assert.Equal("2027-01-31", vm.ExpireAt);
                Assert.True(vm.IsActive);
                Assert.False(vm.IsReceived);
                Assert.Equal(new[] { Color.white, Color.green }, vm.MonthItemList.Select(m => m.Color));
                vm.ReceiveCommand.Execute();
                InLevel.Sent(client, (short)OperationEventCode.月卡领取);
                vm.购买月卡("month");
                InLevel.Sent(client, (short)OperationEventCode.月卡购买);
            });
        }

        [Fact]
        public void Achievements_ShowListsTheRecentOnesAndAClaimUpdatesTheRowAndPoints()
        {
            // An achievement is achieved once its progress (key 4) reaches its target (key 5), as
            // 100 of 100 does.
            Dictionary<byte, object> Ach(int id, byte type, int mine, int target) => new Dictionary<byte, object>
                { { 1, id }, { 2, type }, { 3, "击败" + target + "个敌人" }, { 4, mine }, { 5, target }, { 6, false } };
            var claimed = new Reply { Events =
            {
                client.Replies.SubEvent((short)SubEventCode.成就_添加, new Dictionary<byte, object>
                    { { 1, 12 }, { 2, "击败200个敌人" }, { 3, 100 }, { 4, 200 }, { 5, false }, { 6, (byte)1 } }),
                client.Replies.SubEvent((short)SubEventCode.成就_删除, new Dictionary<byte, object> { { 1, 21 } }),
                client.Replies.SubEvent((short)SubEventCode.成就_更新积分, new Dictionary<byte, object> { { 1, 60 } }),
            } };
            var replies = new Dictionary<short, Reply>
            {
                [(short)OperationEventCode.成就_最近成就] = InLevel.Push(client, (short)SubEventCode.成就_最近成就,
                    new Dictionary<byte, object> { { 1, new[] { Ach(11, 1, 100, 100), Ach(21, 2, 3, 10) } }, { 2, 50 } }),
                [(short)OperationEventCode.成就_领取] = claimed,
            };
            InLevel.With(client, replies, () =>
            {
                InLevel.Enter(client);
                var vm = 视图_成就面板.Instance;
                vm.View.Show();
                ClientFixture.Until(() => vm.ItemList.Count == 2);
                Assert.Equal(50, vm.Score);
                Assert.Equal(new[] { true, false }, vm.ItemList.Select(a => a.Achieved));
                // An achieved row is green.
                Assert.Equal(Color.green, vm.ItemList[0].Color);

                // Checking a row sends its id for its details.
                vm.ItemList[1].CheckCommand.Execute();
                Assert.Equal(21, InLevel.Sent(client, (short)OperationEventCode.成就_查询详情).Parameters[1]);
                vm.ItemList[0].ReceiveCommand.Execute();
                Assert.Equal(11, InLevel.Sent(client, (short)OperationEventCode.成就_领取).Parameters[1]);
                // The next achievement of the same type takes the claimed one's row; the other is dropped.
                ClientFixture.Until(() => vm.Score == 60);
                Assert.Equal((12, "击败200个敌人", false), (vm.ItemList.Single().Id, vm.ItemList[0].Desc, vm.ItemList[0].Achieved));
            });
        }

        /// <summary>The button holding T under the view's prefab, which matches.</summary>
        static Button Button<T>(Component view, Func<T, bool> which = null) where T : Component =>
            view.GetComponentsInChildren<T>().Single(which ?? (_ => true)).GetComponent<Button>();

        [Fact]
        public void RedDotsHelpAndInfo_ADotHidesOnceClickedTodayTheDockLightsWhatTheServerFlagsAndHelpOpensOnItsTopic()
        {
            // The reply marks the month card's dot as clicked today and pushes the welfare
            // button's dot.
            var clicked = new Reply { Events =
            {
                client.Replies.SubEvent((short)SubEventCode.红点_今日已点击列表, new Dictionary<byte, object> { { 1, new[] { (byte)RedAlertType.打开超级月卡 } } }),
                client.Replies.SubEvent((short)SubEventCode.Sub_红点_福利按钮, new Dictionary<byte, object>()),
            } };
            InLevel.With(client, new Dictionary<short, Reply> { [(short)OperationEventCode.玩家点击了红点] = clicked }, () =>
            {
                InLevel.Enter(client);
                // The dock's button that opens the super month card, and its red dot.
                var redDot = Button<红点控制器>(视图_Dock.Instance, c => c.AlertType == RedAlertType.打开超级月卡);
                var dot = redDot.GetComponent<红点控制器>().Target;
                Assert.True(dot.activeSelf);
                // The dot hides at once, before any reply.
                redDot.onClick.Invoke();
                Assert.False(dot.activeSelf);
                Assert.Equal((byte)RedAlertType.打开超级月卡, InLevel.Sent(client, (short)OperationEventCode.玩家点击了红点).Parameters[1]);
                // The welfare dot shows that the reply has been applied, and only after that is a
                // second click silent.
                ClientFixture.Until(() => 视图_Dock.Instance.福利按钮红点);
                // Once the server lists it as clicked today, a click sends nothing more.
                int sent = InLevel.Count(client, (short)OperationEventCode.玩家点击了红点);
                redDot.onClick.Invoke();
                Assert.Equal(sent, InLevel.Count(client, (short)OperationEventCode.玩家点击了红点));

                Button<帮助中心>(视图_Dock.Instance).onClick.Invoke();
                var help = 视图_帮助中心.Instance;
                Assert.True(help.View.IsVisible);
                // Help opens on the 新手 category with its first topic's content.
                Assert.Equal("点击地面或小地图，角色就会走过去。", help.Content);
                Assert.Equal(new[] { "移动", "对话" }, help.TitleList.Select(t => t.Title));
                Assert.True(help.CategoryList.Single(c => c.Category == "新手").Selected);

                Button<ReadSystemConfigButton>(视图_游戏基本信息.Instance).onClick.Invoke();
                Assert.Equal(1, InLevel.Sent(client, (short)OperationEventCode.ViewSystemConfig).Parameters[1]);
            });
        }

        [Fact]
        public void ActivityButtons_DetailShowsTheTableRowAndMenuButtonsSendTheActivityIdByNameOrFixedId()
        {
            // The id is read from the client's table, so the test holds for whatever id it has.
            var league = MetaTable<ActivityObject>.ItemList.First(a => a.Name == "个人联赛");
            var list = new Dictionary<byte, object> { { 1, new[] { Activity(league.Id, "个人联赛") } }, { 2, (byte)0 } };
            InLevel.With(client, new Dictionary<short, Reply> { [2700] = InLevel.Push(client, 2700, list) }, () =>
            {
                InLevel.Enter(client);
                GraphNodeLoader.LoadNode("其他", "活动界面");
                ClientFixture.Until(() => 视图_活动.Instance.ItemList.Count == 1);
                Assert.Equal(视图_活动.AwardCode.未满足, 视图_活动.Instance.Reward1Status);
                视图_活动.Instance.ItemList[0].ShowDetailCommand.Execute();
                var detail = 视图_活动详情.Instance;
                Assert.True(detail.View.IsVisible);
                Assert.Equal((league.Name, league.Desc, league.RewardString), (detail.ItemName, detail.ItemDesc, detail.PropList));

                // The league view's buttons name their activity; the list's 师徒系统 button has its fixed id.
                Button<ActivityInvoker>(视图_个人联赛.Instance).onClick.Invoke();
                Assert.Equal(league.Id, InLevel.Sent(client, (short)OperationEventCode.ShowActivityDetail).Parameters[1]);
                Button<ActivityOperationSender>(视图_个人联赛.Instance).onClick.Invoke();
                var byName = InLevel.Sent(client, (short)OperationEventCode.InvokeActivityMenu);
                Assert.Equal((league.Id, (byte)HopeActivityMenuAction.基础数据), (byName.Parameters[1], byName.Parameters[2]));
                Button<ActivityOperationSender>(视图_活动.Instance).onClick.Invoke();
                // The earlier InvokeActivityMenu request would satisfy Sent at once, so the test
                // waits until the newest one carries the fixed id.
                ClientFixture.Until(() => (byte)InLevel.Sent(client, (short)OperationEventCode.InvokeActivityMenu).Parameters[1] == (byte)VirtualActivityType.师徒系统);
            });
        }
    }
}
