using System;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Components.Battle.Scripts;
using Hope.Stubs.GameServer;
using Xunit;

namespace Hope.Tests
{
    /// <summary>
    /// These tests share one client fixture and its reply table, so they run one after another.
    /// </summary>
    [Collection("client")]
    public class RankingTests
    {
        readonly ClientFixture client;

        public RankingTests(ClientFixture client) => this.client = client;

        [Fact]
        public void Leaderboards_ShowOpensTheLevelBoardWithMyRowAndEachKindAsksForItsOwn()
        {
            // Key 5 is shown with the level: a level 80 row with 3 at key 5 reads "3转80".
            Dictionary<byte, object> Row(byte rank, string name, byte level) =>
                new Dictionary<byte, object> { { 1, rank }, { 2, name }, { 3, "蜀" }, { 4, level }, { 5, (byte)3 } };
            // Key 1 holds the board and key 2 the player's own row. The own row shows only the
            // level, "45", with no "转" prefix.
            var board = new Dictionary<byte, object> { { 1, new[] { Row(1, "甲", 80), Row(2, "Hero", 45) } }, { 2, Row(2, "Hero", 45) } };
            var replies = new Dictionary<short, Reply>
            {
                [(short)OperationEventCode.PlayerLevelRank] = InLevel.Push(client, (short)SubEventCode.PlayerLevelRankEvent, board),
                [(short)OperationEventCode.SLGSoldierEliminateRank] = InLevel.Push(client, (short)SubEventCode.SLGSoldierEliminateRankEvent,
                    new Dictionary<byte, object> { { 1, new[] { new Dictionary<byte, object> { { 1, (byte)1 }, { 2, "甲" }, { 3, "魏" }, { 4, 900 } } } } }),
                [(short)OperationEventCode.VipLevelRank] = InLevel.Push(client, (short)SubEventCode.VipLevelRankEvent,
                    new Dictionary<byte, object> { { 1, new[] { new Dictionary<byte, object> { { 1, (byte)1 }, { 2, "甲" }, { 3, "魏" }, { 4, (byte)2 } } } } }),
            };
            InLevel.With(client, replies, () =>
            {
                InLevel.Enter(client);
                var vm = 视图_排行榜.Instance;
                // Show both opens the view and requests the board type it is given.
                视图_排行榜.Show(视图_排行榜.RankTypeCode.等级排行榜);
                Assert.True(vm.View.IsVisible);
                ClientFixture.Until(() => vm.等级排行榜.Count == 2);
                Assert.Equal("3转80", vm.等级排行榜[0].RankValue);
                Assert.Equal(("2", "45", "Hero"), (vm.Rank, vm.RankValue, vm.PlayerName));

                // Not on the kill board: the player's own row reads 未上榜.
                vm.点击排行榜按钮("杀敌排行榜");
                ClientFixture.Until(() => vm.杀敌排行榜.Count == 1);
                Assert.Equal("900", vm.杀敌排行榜[0].RankValue);
                Assert.Equal(("-", "未上榜"), (vm.Rank, vm.RankValue));
                Assert.Equal(视图_排行榜.RankTypeCode.杀敌排行榜, vm.RankType);

                var kinds = new Dictionary<string, OperationEventCode>
                {
                    ["武将战力榜"] = OperationEventCode.AnimalPowerRank, ["个人联赛榜"] = OperationEventCode.LeagueScoreRank,
                    ["通天塔榜"] = OperationEventCode.TowerFloorRank, ["帮战积分榜"] = OperationEventCode.FactionScoreRank,
                    ["玩家消费榜"] = OperationEventCode.ConsumptionRank, ["官职排行榜"] = OperationEventCode.VipLevelRank,
                    ["城堡等级榜"] = OperationEventCode.SLGCastleRank, ["帮派兵力榜"] = OperationEventCode.SLGFactionSoldierRank,
                    ["武将国服榜"] = OperationEventCode.RankHeroCountry,
                };
                // Each tab press is checked against the request kind that button maps to.
                foreach (var kind in kinds)
                {
                    vm.点击排行榜按钮(kind.Key);
                    InLevel.Sent(client, (short)kind.Value);
                }
                // The hero board asks for the default hero, 张飞 (24) of the shipped 30武将; the office board names each rank from 50VIP.
                Assert.Equal((short)24, InLevel.Sent(client, (short)OperationEventCode.RankHeroCountry).Parameters[1]);
                ClientFixture.Until(() => vm.官职排行榜.Count == 1);
                // VIP level 2 reads as "县令".
                Assert.Equal("县令", vm.官职排行榜[0].RankValue);
            });
        }

        /// <summary>
        /// Key 0 is the rank, 2 the name, 4 the section, 5 the region name and 7 the score.
        /// </summary>
        static Dictionary<byte, object> Ladder(int rank, string name, byte section, int score) => new Dictionary<byte, object>
            { { 0, rank }, { 2, name }, { 4, section }, { 5, "一区" }, { 7, score } };

        [Fact]
        public void Ladder_ShowGivesMyRankTheBoardAndLogAndTheButtonsSendTheirRequests()
        {
            var battleId = MongoDB.Bson.ObjectId.GenerateNewId();
            var show = new Reply { Events =
            {
                client.Replies.SubEvent((short)SubEventCode.天梯赛_我的排名, Ladder(12, "Hero", 2, 1500)),
                client.Replies.SubEvent((short)SubEventCode.天梯赛_天梯排行, new Dictionary<byte, object>
                    { { 1, new[] { Ladder(1, "甲", 4, 3000), Ladder(5, "乙", 4, 2500) } }, { 2, (byte)1 }, { 3, (byte)2 } }),
                client.Replies.SubEvent((short)SubEventCode.天梯赛_刷新次数, new Dictionary<byte, object> { { 1, 3 }, { 2, 2 }, { 3, 5 } }),
                client.Replies.SubEvent((short)SubEventCode.天梯赛_战报列表, new Dictionary<byte, object> { { 1, new[] { new Dictionary<byte, object>
                    { { 1, battleId }, { 3, "二区" }, { 4, "丙" }, { 5, (byte)3 }, { 6, true }, { 7, 50 }, { 8, 2 } } } } }),
            } };
            InLevel.With(client, new Dictionary<short, Reply> { [(short)OperationEventCode.天梯赛_我的排名] = show }, () =>
            {
                InLevel.Enter(client);
                var vm = 视图_天梯赛.Instance;
                vm.View.Show();
                ClientFixture.Until(() => vm.BattleLogList.Count == 1);
                // Section 2 reads "白银", and section 3 in the battle log reads "黄金".
                Assert.Equal((12, 1500, "白银"), (vm.MyRank.Rank, vm.MyRank.Score, vm.MyRank.StepName));
                // The top three of the highest section get their own title.
                Assert.Equal(new[] { "无敌爸爸", Enum.GetName((Hope.Common.Model.SectionEnum)4) }, vm.RankList.Select(r => r.StepName));
                // Key 2 of the board reply becomes MyRegionId and key 3 the board's section. The
                // selected region starts at 0, so the two regions differ at first.
                Assert.Equal((0, 1, false), (vm.SelectedRegionId, vm.MyRegionId, vm.IsSameRegion));
                // Keys 1, 2 and 3 of 刷新次数 map in order to the remaining, bought and buy-limit
                // counts.
                Assert.Equal((3, 2, 5), (vm.RemainAmount, vm.RemainBuyAmount, vm.RemainBuyLimitAmount));
                Assert.Equal(("丙", "黄金", true), (vm.BattleLogList[0].PlayerName, vm.BattleLogList[0].StepName, vm.BattleLogList[0].IsWin));

                vm.BattleLogList[0].ClickCommand.Execute();
                Assert.Equal(battleId, InLevel.Sent(client, (short)OperationEventCode.天梯赛_获取战报具体内容).Parameters[1]);
                // Choosing the player's own region re-requests the board, and region 1 goes out as
                // 2.
                vm.OnRegionChanged(1);
                Assert.True(vm.IsSameRegion);
                Assert.Equal((byte)2, InLevel.Sent(client, (short)OperationEventCode.天梯赛_获取天梯排行).Parameters[1]);
                vm.购买次数();
                InLevel.Sent(client, (short)OperationEventCode.天梯赛_购买挑战机会);
                // Matching turns on when the match starts and is off again once the 发起挑战 request
                // has gone out.
                vm.开始匹配();
                Assert.True(vm.Matching);
                InLevel.Sent(client, (short)OperationEventCode.天梯赛_发起挑战);
                Assert.False(vm.Matching);
            });
        }

        [Fact]
        public void RankedLeague_ShowListsTheOpponentsAChallengeNamesOne_AfterTheBattleItShowsAgain()
        {
            var memberId = MongoDB.Bson.ObjectId.GenerateNewId();
            // The score is 1000 minus the rank, so rank 8 carries 992.
            Dictionary<byte, object> Member(MongoDB.Bson.ObjectId id, string name, short rank) => new Dictionary<byte, object>
                { { 0, id }, { 2, name }, { 3, "蜀" }, { 4, 60 }, { 5, (short)3 }, { 6, rank }, { 7, (short)(1000 - rank) } };
            var list = new Dictionary<byte, object>
            {
                { (byte)ParameterCode.LeagueRemainCnt, (short)4 }, { (byte)SubParameterCode.Rank, (short)9 }, { (byte)SubParameterCode.Score, (short)880 },
                { (byte)ParameterCode.List, new[] { Member(memberId, "甲", 8), Member(MongoDB.Bson.ObjectId.GenerateNewId(), "乙", 10) } },
            };
            // The challenge starts a battle and closes every view; leaving the battle ends it.
            var start = BattleTests.Fight(FightEventCode.战斗开始, new Dictionary<byte, object> {
                { (byte)ParameterCode.战斗阵营, (byte)Hope.Common.Model.BattleCamp.LeftCamp }, { (byte)ParameterCode.战斗单位列表, new Dictionary<byte, object>[0] } });
            var challenge = new Reply { Events = { start, client.Replies.SubEvent((short)SubEventCode.界面_关闭全部, new Dictionary<byte, object>()) } };
            // The reply table is shared by the whole collection, so the EndBattle reply is
            // restored in finally, even if the test fails.
            var saved = client.Replies.Operations.GetValueOrDefault((byte)OperationCode.EndBattle);
            // Leaving the battle has to produce 战斗结束; without it the battle would stay active.
            client.Replies.Operations[(byte)OperationCode.EndBattle] = new Reply { Events = { BattleTests.Fight(FightEventCode.战斗结束) } };
            try
            {
                InLevel.With(client, new Dictionary<short, Reply> { [(short)OperationEventCode.GetSCL] = InLevel.Push(client, (short)SubEventCode.SCLList, list),
                    [(short)OperationEventCode.ChallengeMem] = challenge }, () =>
                {
                    InLevel.Enter(client);
                    var vm = 视图_排位赛.Instance;
                    // The view is opened through its graph node, because that node is what shows
                    // it again after the battle.
                    GraphNodeLoader.LoadNode("联赛", "排位赛");
                    ClientFixture.Until(() => vm.LeagueEntityList.Count == 2);
                    Assert.Equal((4, 9, (short)880), (vm.RemainCount, vm.MyRank, vm.MyScore));
                    Assert.Equal(("甲", (short)8, (short)992, 60), (vm.LeagueEntityList[0].ActorName, vm.LeagueEntityList[0].Rank, vm.LeagueEntityList[0].Score, vm.LeagueEntityList[0].Level));

                    vm.LeagueEntityList[0].ChallengeCommand.Execute();
                    Assert.Equal(memberId, InLevel.Sent(client, (short)OperationEventCode.ChallengeMem).Parameters[1]);
                    // The challenge reply starts the battle, and 界面_关闭全部 hides this view.
                    ClientFixture.Until(() => BattleManager.IsBattleActive && !vm.View.IsVisible);
                    InLevel.Sent(client, (short)OperationEventCode.LeaveSCL);

                    // After the battle the view's node shows it again, and it asks for the list anew.
                    int asked = InLevel.Count(client, (short)OperationEventCode.GetSCL);
                    战斗界面.Instance.EndBattle();
                    ClientFixture.Until(() => !BattleManager.IsBattleActive && vm.View.IsVisible);
                    ClientFixture.Until(() => InLevel.Count(client, (short)OperationEventCode.GetSCL) > asked);
                });
            }
            finally
            {
                if (saved == null) client.Replies.Operations.Remove((byte)OperationCode.EndBattle);
                else client.Replies.Operations[(byte)OperationCode.EndBattle] = saved;
            }
        }

        [Fact]
        public void PersonalLeague_ShowAsksForThePageCountsDownAndMatchOrCancelFollowsTheServersState()
        {
            // The view finds its activity id in the 活动 table by name when the level starts.
            Dictionary<byte, object> Page(bool matching) => new Dictionary<byte, object>
            {
                { 1, (byte)2 }, { 2, (short)3661 }, { 3, new DateTime(2027, 1, 31, 20, 0, 0) }, { 4, matching }, { 5, (byte)7 }, { 6, (short)340 },
                { 7, new[] { new Dictionary<byte, object> { { 1, (byte)1 }, { 2, "甲" }, { 3, (short)500 } } } },
            };
            var page = new Reply { Events = { client.Replies.SubEvent((short)SubEventCode.个人联赛_页面数据, Page(false)) } };
            InLevel.With(client, new Dictionary<short, Reply> { [(short)OperationEventCode.活动_页面交互] = page }, () =>
            {
                InLevel.Enter(client);
                var vm = 视图_个人联赛.Instance;
                vm.View.Show();
                ClientFixture.Until(() => vm.RankItemList.Count == 1);
                var asked = InLevel.Sent(client, (short)OperationEventCode.活动_页面交互);
                Assert.Equal(((byte)12, (byte)HopeActivityMenuAction.基础数据), (asked.Parameters[1], asked.Parameters[2]));
                // The end date is shown as year年month月day日 followed by the 24-hour time.
                Assert.Equal(((byte)7, 340, "2027年01月31日20:00:00"), (vm.Rank, vm.Score, vm.EndDate));
                Assert.Equal(("甲", 500), (vm.RankItemList[0].PlayerName, vm.RankItemList[0].Score));
                ClientFixture.Until(() => vm.RemainString == "01:01:00");

                // The server answers a match with the page in the matching state; a second press cancels.
                page.Events[0] = client.Replies.SubEvent((short)SubEventCode.个人联赛_页面数据, Page(true));
                vm.MatchCommand.Execute();
                // Each press sends a new 活动_页面交互, so the test waits until the last one carries the
                // expected action.
                ClientFixture.Until(() => (byte)InLevel.Sent(client, (short)OperationEventCode.活动_页面交互).Parameters[2] == (byte)HopeActivityMenuAction.个人联赛_匹配);
                ClientFixture.Until(() => vm.Matching);
                vm.MatchCommand.Execute();
                ClientFixture.Until(() => (byte)InLevel.Sent(client, (short)OperationEventCode.活动_页面交互).Parameters[2] == (byte)HopeActivityMenuAction.个人联赛_取消匹配);

                // This opens the leaderboard on the league-score kind.
                vm.查看排名();
                Assert.True(视图_排行榜.Instance.View.IsVisible);
                InLevel.Sent(client, (short)OperationEventCode.LeagueScoreRank);
            });
        }

        [Fact]
        public void WarlordsMelee_ShowGivesScoreRecordsAndRanksAndItsButtonsSendReplayAndConfig()
        {
            var battleId = MongoDB.Bson.ObjectId.GenerateNewId();
            // Key 1 is the score and key 2 the rank. Key 3 holds the battle records and key 4 the
            // ranking rows.
            var panel = new Dictionary<byte, object>
            {
                { 1, 260 }, { 2, 4 },
                { 3, new[] { new Dictionary<byte, object> { { 1, battleId }, { 2, "Hero" }, { 3, true }, { 4, "甲" }, { 5, false } } } },
                { 4, new[] { new Dictionary<byte, object> { { 1, "乙" }, { 2, 900 }, { 3, 1 } } } },
            };
            InLevel.With(client, new Dictionary<short, Reply> { [(short)OperationEventCode.诸侯混战] = InLevel.Push(client, (short)SubEventCode.诸侯混战_面板信息, panel) }, () =>
            {
                InLevel.Enter(client);
                var vm = 视图_诸侯混战.Instance;
                vm.View.Show();
                ClientFixture.Until(() => vm.RecordList.Count == 1);
                // The view shows the player's own character model.
                Assert.Equal(HeroManager.CharacterMeta.ModelMeta.Name, vm.ModelName);
                Assert.Equal((260, 4), (vm.Score, vm.Rank));
                Assert.Equal(("Hero", true, "甲", false), (vm.RecordList[0].BluePlayerName, vm.RecordList[0].BlueWin, vm.RecordList[0].RedPlayerName, vm.RecordList[0].RedWin));
                Assert.Equal(("乙", 900, 1), (vm.RankList[0].PlayerName, vm.RankList[0].Score, vm.RankList[0].Rank));

                vm.RecordList[0].ClickCommand.Execute();
                Assert.Equal(battleId, InLevel.Sent(client, (short)OperationEventCode.战斗录像).Parameters[1]);
                // The saved slot number, 3, goes out as parameter 1.
                vm.保存配置3();
                Assert.Equal((byte)3, InLevel.Sent(client, (short)OperationEventCode.诸侯混战_打开关卡).Parameters[1]);
            });
        }

        [Fact]
        public void TowerClimb_ShowPagesTheFloorsAroundMineFillsTheTopThreeAndChallengeEntersTheTower()
        {
            // Key 1 is the highest cleared floor and key 4 the rank, where 0 means unranked. Key 5
            // holds the days left and key 3 the prop ids.
            var page = new Dictionary<byte, object>
            {
                { 1, (byte)8 }, { 2, new[] { new Dictionary<byte, object> { { 1, (byte)1 }, { 2, "甲" }, { 3, (byte)30 }, { 4, (byte)5 } } } },
                { 3, new short[] { 806 } }, { 4, (short)0 }, { 5, (byte)3 },
            };
            InLevel.With(client, new Dictionary<short, Reply> { [(short)OperationEventCode.通天塔请求] = InLevel.Push(client, (short)SubEventCode.通天塔_页面数据, page) }, () =>
            {
                InLevel.Enter(client);
                var vm = 视图_通天塔.Instance;
                vm.View.Show();
                ClientFixture.Until(() => vm.PropItemList.Count == 1);
                // Floor 9 is on the second page of seven: floors 8 to 17.
                Assert.Equal(9, vm.Floor);
                Assert.Equal(Enumerable.Range(8, 10), vm.FloorItemList.Select(f => f.Floor));
                // Floors up to the cleared 8 are done, the next one is in progress, and higher
                // floors are not reached.
                Assert.Equal(new[] { 视图_通天塔.FloorStatusType.已完成, 视图_通天塔.FloorStatusType.进行中, 视图_通天塔.FloorStatusType.未达到 },
                    vm.FloorItemList.Take(3).Select(f => f.Status));
                // Only one top entry is sent, so the other two of the three top slots stay
                // inactive.
                Assert.Equal(new[] { true, false, false }, vm.RankItemList.Select(r => r.Active));
                Assert.Equal(("甲", (byte)30), (vm.RankItemList[0].PlayerName, vm.RankItemList[0].MaxFloor));
                Assert.Equal(("未入榜", (byte)3), (vm.Rank, vm.RemainDays));

                vm.开始挑战();
                var enter = InLevel.Sent(client, (short)OperationEventCode.通天塔进入);
                Assert.Equal(((byte)20, (byte)ActivityCode.通天塔), (enter.Parameters[1], enter.Parameters[2]));

                vm.查看通天塔排行();
                Assert.True(视图_排行榜.Instance.View.IsVisible);
                InLevel.Sent(client, (short)OperationEventCode.TowerFloorRank);
            });
        }

        [Fact]
        public void FactionWar_ShowListsTheFactionAndMemberRanksCountsDownAndChallengeLaunchesTheSiege()
        {
            // Key 1 is the rank, 2 the name, 3 the member count and 4 the score.
            Dictionary<byte, object> Faction(byte rank, string name, long score) =>
                new Dictionary<byte, object> { { 1, rank }, { 2, name }, { 3, (byte)20 }, { 4, score } };
            // Members carry no rank key, so the Rank of 2 checked below is worked out on the
            // client.
            Dictionary<byte, object> Member(string name, Hope.Common.Model.FactionRoleType role, long score) =>
                new Dictionary<byte, object> { { 7, "蜀" }, { 10, name }, { 11, (byte)role }, { 5, score } };
            var ranks = new Dictionary<byte, object>
            {
                { 1, new[] { Faction(1, "蜀", 9000), Faction(2, "魏", 7000) } },
                { 2, new[] { Member("甲", Hope.Common.Model.FactionRoleType.帮主, 500), Member("Hero", Hope.Common.Model.FactionRoleType.副帮主, 300) } },
                { 3, 300L }, { 4, 3601 },
            };
            InLevel.With(client, new Dictionary<short, Reply> { [(short)OperationEventCode.帮派_帮战信息] = InLevel.Push(client, (short)SubEventCode.帮派_排名, ranks) }, () =>
            {
                InLevel.Enter(client);
                var vm = 视图_帮派帮战.Instance;
                vm.View.Show();
                ClientFixture.Until(() => vm.MemberViewModelList.Count == 2);
                Assert.Equal(300L, vm.MyScore);
                Assert.Equal(("魏", 2, 20, 7000L), (vm.FactionViewModelList[1].FactionName, vm.FactionViewModelList[1].Rank, vm.FactionViewModelList[1].MemberAmount, vm.FactionViewModelList[1].Score));
                Assert.Equal(("Hero", 2, Hope.Common.Model.FactionRoleType.副帮主, 300L),
                    (vm.MemberViewModelList[1].PlayerName, vm.MemberViewModelList[1].Rank, vm.MemberViewModelList[1].Role, vm.MemberViewModelList[1].Score));
                // Key 4 of the reply holds the seconds left. 3601 is 1h 0m 1s, and one tick later
                // the time shows as days.hours:minutes:seconds.
                ClientFixture.Until(() => vm.TimeLeft == "帮派攻城战结束:00.01:00:00");

                vm.挑战();
                InLevel.Sent(client, (short)OperationEventCode.帮派_发起攻城战);
                vm.查看排名();
                Assert.True(视图_排行榜.Instance.View.IsVisible);
                InLevel.Sent(client, (short)OperationEventCode.FactionScoreRank);
                // Hiding the view also sends 帮派_推送帮战排名.
                vm.View.Hide();
                InLevel.Sent(client, (short)OperationEventCode.帮派_推送帮战排名);
            });
        }
    }
}
