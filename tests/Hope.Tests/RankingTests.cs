using System;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Hope.Stubs.GameServer;
using Xunit;

namespace Hope.Tests
{
    [Collection("client")]
    public class RankingTests
    {
        readonly ClientFixture client;

        public RankingTests(ClientFixture client) => this.client = client;

        [Fact]
        public void Leaderboards_ShowOpensTheLevelBoardWithMyRowAndEachKindAsksForItsOwn()
        {
            Dictionary<byte, object> Row(byte rank, string name, byte level) =>
                new Dictionary<byte, object> { { 1, rank }, { 2, name }, { 3, "蜀" }, { 4, level }, { 5, (byte)3 } };
            var board = new Dictionary<byte, object> { { 1, new[] { Row(1, "甲", 80), Row(2, "Hero", 45) } }, { 2, Row(2, "Hero", 45) } };
            var replies = new Dictionary<short, Reply>
            {
                [(short)OperationEventCode.PlayerLevelRank] = InLevel.Push(client, (short)SubEventCode.PlayerLevelRankEvent, board),
                [(short)OperationEventCode.SLGSoldierEliminateRank] = InLevel.Push(client, (short)SubEventCode.SLGSoldierEliminateRankEvent,
                    new Dictionary<byte, object> { { 1, new[] { new Dictionary<byte, object> { { 1, (byte)1 }, { 2, "甲" }, { 3, "魏" }, { 4, 900 } } } } }),
            };
            InLevel.With(client, replies, () =>
            {
                InLevel.Enter(client);
                var vm = 视图_排行榜.Instance;
                vm.View.Show();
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
                foreach (var kind in kinds)
                {
                    vm.点击排行榜按钮(kind.Key);
                    InLevel.Sent(client, (short)kind.Value);
                }
            });
        }
    }
}
