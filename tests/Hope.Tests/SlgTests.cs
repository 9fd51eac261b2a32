using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Hope.Stubs.GameServer;
using MongoDB.Bson;
using Xunit;

namespace Hope.Tests
{
    /// <summary>
    /// Tests in the "client" collection never run in parallel, so the singleton SLG views are
    /// driven by only one test at a time.
    /// </summary>
    [Collection("client")]
    public class SlgTests
    {
        readonly ClientFixture client;

        public SlgTests(ClientFixture client) => this.client = client;

        static readonly ObjectId Me = new ObjectId("650000000000000000000001");
        /// <summary>
        /// The land at (13,7) used below must lie in this castle's region, because it shows on the
        /// map after only that region is fetched.
        /// </summary>
        static readonly LandVector Castle = new LandVector(12, 7);

        /// <summary>
        /// Level 2 and 500 remaining are fixed for every land; only position, holder, name and type
        /// vary.
        /// </summary>
        static Dictionary<byte, object> Land(LandVector lv, ObjectId master, SLGResourceType type, string name = null) =>
            NetworkDataContract<LandInfo>.Serialize(new LandInfo { Lv = lv, MasterId = master, MasterName = name, ResourceType = type, Level = 2, TotalRemain = 500 });

        /// <summary>The SLG view opened by its graph node; the town holds a level-1 barracks and the player has 300 wood.</summary>
        视图_攻城战_SLG OpenSlg()
        {
            var building = NetworkDataContract<BuildingInfo>.Serialize(new BuildingInfo { BuildingId = 1, Level = 1 });
            var currency = NetworkDataContract<CurrencyEntity>.Serialize(new CurrencyEntity { Wood = 300 });
            // Written straight into the fixture's replies, so a test that needs another 城内信息
            // answer has to set it after calling this. One reply carries both the town push and a
            // currency push, and the currency push is where the 300 wood comes from.
            client.Replies.Events[(short)OperationEventCode.SLG_城内信息] = client.Push(
                (SubEventCode.SLG_城内信息, new Dictionary<byte, object> { [1] = Castle, [2] = new[] { building } }),
                (SubEventCode.更新货币, currency));
            // The view is opened through its graph node rather than Show, so the node's own
            // loading path is what runs.
            GraphNodeLoader.LoadNode("攻城战", "SLG");
            var slg = 视图_攻城战_SLG.Instance;
            // Wood is a string, so "300" is compared as text.
            ClientFixture.Until(() => slg.View.IsVisible && slg.BuildingList.Count == 1 && slg.Wood == "300");
            return slg;
        }

        [Fact]
        public void SlgMap_TownShowsBuildings_OutsideShowsTheCastleRegion_ALandOpensItsDetailAndMenu()
        {
            client.EnterLevel();
            // The reply holds only the castle's land.
            var outside = client.Push((SubEventCode.SLG_城外信息, new Dictionary<byte, object> { [1] = Castle.Region, [2] = new[] { Land(Castle, Me, SLGResourceType.城堡) } }));
            var other = new LandVector(13, 7);
            var detail = client.Push((SubEventCode.SLG_地块详情, new Dictionary<byte, object>
            {
                [1] = Land(other, new ObjectId("650000000000000000000002"), SLGResourceType.木材, "乙"), [2] = new List<object> { (byte)SLGMenuType.攻击 }, [3] = 90,
            }));
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.SLG_城内信息] = null, [OperationEventCode.SLG_城外信息] = outside, [OperationEventCode.SLG_城外点击土地] = detail,
            }, () =>
            {
                var slg = OpenSlg();
                Assert.Equal("兵营", slg.BuildingList[0].Name);

                slg.ClickPageTab("城外");
                var castle = slg.CityList.First(t => t.Lv == Castle);
                // The player's own castle shows "我的城堡" instead of the holder's name.
                ClientFixture.Until(() => castle.MasterName == "我的城堡");
                Assert.True(castle.IsMaster);
                Assert.Equal(Castle.Region, (LandRegion)client.LastSent(OperationEventCode.SLG_城外信息).Parameters[1]);
                // A land with no entry in the reply shows "空地".
                Assert.Equal("空地", slg.CityList.First(t => t.Lv == other).MasterName);

                slg.CityList.First(t => t.Lv == other).ClickCommand.Execute();
                var land = 视图_SLG_地块详情.Instance;
                ClientFixture.Until(() => land.View.IsVisible && land.MasterName == "乙");
                Assert.Equal(other, (LandVector)client.LastSent(OperationEventCode.SLG_城外点击土地).Parameters[1]);
                Assert.Equal(SLGMenuType.攻击, land.MenuList.Single().MenuType);
                land.MenuList[0].ClickCommand.Execute();
                // Choosing 攻击 closes the land detail and asks for the march setup, with the menu
                // type as a byte at key 2.
                ClientFixture.Until(() => client.LastSent(OperationEventCode.SLG_出征配置) != null && !land.View.IsVisible);
                Assert.Equal((byte)SLGMenuType.攻击, client.LastSent(OperationEventCode.SLG_出征配置).Parameters[2]);
            });
        }

        /// <summary>关羽, a hero type of the shipped 30武将.</summary>
        const short GuanYu = 101;

        /// <summary>
        /// Key 5 marks the commander as busy. A busy commander gets no ClickCommand, as the march
        /// test asserts.
        /// </summary>
        static Dictionary<byte, object> Commander(string id, bool busy) =>
            new Dictionary<byte, object> { [1] = new ObjectId(id), [2] = GuanYu, [3] = 900, [4] = "关羽", [5] = busy, [6] = 30 };

        [Fact]
        public void MarchSetup_OpensFromALandMenu_SendsTheChosenCommandersAndSoldiers_NoneChosenIsRefused()
        {
            client.EnterLevel();
            var target = new LandVector(13, 7);
            // Key 5 is the soldier limit of 50, which shows as a SoldierBar of 50.
            var setup = client.Push((SubEventCode.SLG_确认出征设置, new Dictionary<byte, object>
            {
                [1] = target, [2] = 75, [3] = (byte)FormationAction.攻击, [5] = 50, [7] = "魏", [8] = "魏",
                [4] = new[] { Commander("650000000000000000000021", false), Commander("650000000000000000000022", true) },
            }));
            client.WithEvents(new Dictionary<OperationEventCode, Reply> { [OperationEventCode.SLG_出征配置] = setup }, () =>
            {
                // Sent directly; a land's 攻击 menu sends this same request.
                NetworkFactory.SendOperationEvent(OperationEventCode.SLG_出征配置, target, (byte)SLGMenuType.攻击);
                var march = 视图_SLG_出征设置.Instance;
                ClientFixture.Until(() => march.View.IsVisible);
                Assert.Equal((2, 50f, "魏"), (march.AnimalList.Count, march.SoldierBar, march.TargetLandVm.FactionShortName));
                Assert.Null(march.AnimalList[1].ClickCommand);

                march.出征();
                Assert.Equal("请至少选择一个武将", 视图_冒泡消息.Instance.ItemViewModel.Last().Content);
                Assert.True(march.View.IsVisible);

                march.AnimalList[0].ClickCommand.Execute();
                // 37.8 is cut down to 37, not rounded to 38, both in the "37/50" text and in the
                // amount sent.
                march.OnSoldierBarChanged(37.8f);
                Assert.Equal("37/50", march.SoldierSelected);
                march.出征();
                ClientFixture.Until(() => client.LastSent(OperationEventCode.SLG_确认出征设置) != null && !march.View.IsVisible);
                var sent = client.LastSent(OperationEventCode.SLG_确认出征设置).Parameters;
                Assert.Equal(target, (LandVector)sent[1]);
                // Only the chosen idle commander is sent.
                Assert.Equal(new[] { new ObjectId("650000000000000000000021") }, (ObjectId[])sent[3]);
                Assert.Equal(37, sent[4]);
            });
        }

        [Fact]
        public void MarchQueue_ARowOpensItsDetail_RecallAndSpeedUpWithGold()
        {
            client.EnterLevel();
            var fid = new ObjectId("650000000000000000000031");
            // A total of 100 less 40 past leaves 60 seconds, which is the remaining time the
            // speed-up view should show.
            var header = new FormationHeaderInfo { FormationId = fid, FormationAction = FormationAction.攻击, TotalSecond = 100, PastSecond = 40 };
            var queues = (SubEventCode.SLG_出征队列_全量刷新发送, new Dictionary<byte, object>
            {
                [1] = new[] { NetworkDataContract<FormationHeaderInfo>.Serialize(header) }, [2] = new Dictionary<byte, object>[0], [3] = new Dictionary<byte, object>[0],
            });
            var full = NetworkDataContract<FormationFullInfo>.Serialize(new FormationFullInfo
            {
                FormationId = fid, FormationAction = FormationAction.攻击, TotalSecond = 100, PastSecond = 40, OwnerName = "Hero", TargetName = "乙",
                TargetVector = new LandVector(13, 7), OwnerVector = Castle, TotalSoldierAmount = 1000,
            });
            var detail = client.Push((SubEventCode.SLG_行军队列详情, new Dictionary<byte, object>
            {
                [1] = full, [2] = new[] { new Dictionary<byte, object> { [1] = GuanYu, [2] = "Hero", [3] = 900 } },
            }));
            var speed = client.Push((SubEventCode.SLG_队列加速, new Dictionary<byte, object> { [1] = fid, [2] = 61 }));
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.SLG_城内信息] = null, [OperationEventCode.SLG_出征队列_位置] = detail, [OperationEventCode.SLG_队列加速] = speed,
            }, () =>
            {
                var slg = OpenSlg();
                // Set only after OpenSlg, because OpenSlg writes its own 城内信息 reply. The 城内 tab
                // then requests 城内信息 again and gets the march queues.
                client.Replies.Events[(short)OperationEventCode.SLG_城内信息] = client.Push(queues);
                slg.ClickPageTab("城内");
                ClientFixture.Until(() => slg.FormationList.Count == 1);

                slg.FormationList[0].ClickCommand.Execute();
                var queue = 视图_SLG_队列详情.Instance;
                ClientFixture.Until(() => queue.View.IsVisible);
                // The queue's single commander shows the formation's whole 1000 soldiers.
                Assert.Equal(("Hero", "乙", 1000), (queue.OwnerName, queue.TargetName, queue.AnimalList.Single().SoldierAmount));
                queue.召回();
                ClientFixture.Until(() => client.LastSent(OperationEventCode.SLG_行军队列指令) != null);
                // Recall goes out as a 行军队列指令 with Relocate at key 2.
                Assert.Equal((byte)FormationAction.Relocate, client.LastSent(OperationEventCode.SLG_行军队列指令).Parameters[2]);

                queue.View.Show();
                queue.加速();
                var speedUp = 视图_SLG_队列加速.Instance;
                ClientFixture.Until(() => speedUp.View.IsVisible);
                Assert.Equal(GameUtils.SecondFormat(60), speedUp.RemainTimeSpan);
                speedUp.元宝加速();
                ClientFixture.Until(() => client.LastSent(OperationEventCode.SLG_行军队列_元宝加速) != null);
                Assert.Equal(fid, client.LastSent(OperationEventCode.SLG_行军队列_元宝加速).Parameters[1]);
            });
        }

        [Fact]
        public void Search_ACoordinateJumpsTheMapToItsRegion_AResourceSearchSendsItsType_AnUnknownTabSearchesFood()
        {
            client.EnterLevel();
            var found = new LandVector(23, 9);
            var outside = client.Push((SubEventCode.SLG_城外信息, new Dictionary<byte, object>
            {
                [1] = found.Region, [2] = new[] { Land(found, new ObjectId("650000000000000000000002"), SLGResourceType.木材, "乙") }, [3] = true,
            }));
            client.WithEvents(new Dictionary<OperationEventCode, Reply> { [OperationEventCode.SLG_城内信息] = null, [OperationEventCode.SLG_城外_搜索坐标] = outside }, () =>
            {
                var slg = OpenSlg();
                var search = 视图_SLG_搜索坐标.Instance;
                search.View.Show();
                // Dragging the map is off while the coordinate search is open, and back on once
                // the search has jumped.
                Assert.False(视图_攻城战_SLG.EnableDrag);
                search.TargetX = 23;
                search.TargetY = 9;
                search.搜索坐标();
                ClientFixture.Until(() => !search.View.IsVisible && slg.CityList.Any(t => t.Lv == found && t.MasterName == "乙"));
                Assert.Equal(found, (LandVector)client.LastSent(OperationEventCode.SLG_城外_搜索坐标).Parameters[1]);
                // The map moves to the region of the coordinate found, here the region of (23,9).
                Assert.Equal(found.Region, slg.CurrentLandRegion);
                Assert.True(视图_攻城战_SLG.EnableDrag);

                var resource = 视图_SLG_搜索资源.Instance;
                resource.View.Show();
                resource.ClickPageTab("木材");
                resource.搜索资源();
                ClientFixture.Until(() => client.LastSent(OperationEventCode.SLG_城外_搜索资源) != null);
                Assert.Equal((byte)SLGResourceType.木材, client.LastSent(OperationEventCode.SLG_城外_搜索资源).Parameters[1]);
                // A tab name with no matching resource falls back to Food.
                resource.ClickPageTab("no such tab");
                Assert.Equal(SLGResourceType.Food, resource.ResourceType);
            });
        }

        static Dictionary<byte, object> Building(SLGWorkingStatus status) =>
            NetworkDataContract<BuildingInfo>.Serialize(new BuildingInfo { BuildingId = 1, Level = 1, WorkingStatus = status });

        [Fact]
        public void Building_ARowOpensItsDetail_UpgradeShowsWhatItNeeds_ABusyBuildingCantUpgrade()
        {
            client.EnterLevel();
            // The upgrade needs come back for an idle building, so upgrading is allowed.
            var needs = client.Push((SubEventCode.SLG_建筑物升级需求, Building(SLGWorkingStatus.空闲)));
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.SLG_城内信息] = null, [OperationEventCode.SLG_建筑物_位置] = client.Push((SubEventCode.SLG_BuildingDetail, Building(SLGWorkingStatus.空闲))),
                [OperationEventCode.SLG_BuildingUpgrade] = needs,
            }, () =>
            {
                OpenSlg().BuildingList[0].ClickCommand.Execute();
                var detail = 视图_SLG_建筑物详情.Instance;
                ClientFixture.Until(() => detail.View.IsVisible);
                // Level 1 leads to a next level of 2. The cast makes both tuples compare as
                // (string, int).
                Assert.Equal(("兵营", 2), (detail.BuildingName, (int)detail.NextLevel));

                detail.升级建筑物();
                var upgrade = 视图_SLG_建筑物升级.Instance;
                ClientFixture.Until(() => upgrade.View.IsVisible && !detail.View.IsVisible);
                // The town's 300 wood meets the 200 asked; no grain was counted against the 500.
                Assert.Equal(new[] { ("Lv.1/Lv.1", true), ("300/200", true), ("0/500", false) }, upgrade.ResourceList.Select(r => (r.Content, r.IsMeet)));
                upgrade.正常升级();
                ClientFixture.Until(() => client.LastSent(OperationEventCode.SLG_建筑物升级) != null && !upgrade.View.IsVisible);
                Assert.Equal((byte)1, client.LastSent(OperationEventCode.SLG_建筑物升级).Parameters[1]);

                // The same needs now report the building as upgrading, so 升级建筑物 is refused with a
                // bubble.
                client.Replies.Events[(short)OperationEventCode.SLG_BuildingUpgrade] = client.Push((SubEventCode.SLG_建筑物升级需求, Building(SLGWorkingStatus.升级中)));
                detail.View.Show();
                detail.升级建筑物();
                ClientFixture.Until(() => 视图_冒泡消息.Instance.ItemViewModel.LastOrDefault()?.Content == "该建筑物不可升级");
            });
        }

        [Fact]
        public void Reports_TheBattleListOpensAReportsDetail()
        {
            client.EnterLevel();
            var id = new ObjectId("650000000000000000000041");
            var brief = NetworkDataContract<SLGFormationLogInfo>.Serialize(new SLGFormationLogInfo { Id = id, Title = "攻打(13,7)", Win = true, LandVector = new LandVector(13, 7), CreatedAt = DateTime.Now });
            var side = NetworkDataContract<SLGBattleLogItemInfo>.Serialize(new SLGBattleLogItemInfo { OwnerName = "Hero", SoldierEliminateAmount = 120 });
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.SLG_FormationReport] = client.Push((SubEventCode.SLG_FormationReportList, new Dictionary<byte, object> { [1] = (byte)FormationAction.Battle, [2] = new[] { brief } })),
                [OperationEventCode.SLG_FormationReportById] = client.Push((SubEventCode.SLG_FormationReportDetail, new Dictionary<byte, object> { [1] = brief, [2] = side, [3] = side, [6] = id })),
            }, () =>
            {
                var list = 视图_SLG_战报列表.Instance;
                list.View.Show();
                ClientFixture.Until(() => list.战斗报告.Count == 1);
                // Opening the list asks for battle reports, sending the type as a byte at key 1.
                Assert.Equal((byte)FormationAction.Battle, client.LastSent(OperationEventCode.SLG_FormationReport).Parameters[1]);
                list.战斗报告[0].ClickCommand.Execute();
                var detail = 视图_SLG_战报详情.Instance;
                ClientFixture.Until(() => detail.View.IsVisible);
                Assert.Equal(("攻打(13,7)", true, "Hero", 120), (detail.BriefVm.Title, detail.HasBattle, detail.AttackerVm.OwnerName, detail.AttackerVm.SoldierEliminateAmount));
                Assert.Equal(id, client.LastSent(OperationEventCode.SLG_FormationReportById).Parameters[1]);
            });
        }
    }
}
