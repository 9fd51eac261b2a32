using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Hope.Stubs.GameServer;
using MongoDB.Bson;
using Xunit;

namespace Hope.Tests
{
    /// <summary>
    /// Tests in the "client" collection never run in parallel, so singleton views such as
    /// 视图_攻城战_首页.Instance are driven by only one test at a time.
    /// </summary>
    [Collection("client")]
    public class SiegeTests
    {
        readonly ClientFixture client;

        public SiegeTests(ClientFixture client) => this.client = client;

        /// <summary>
        /// The server replies use this id for the local player. IsMaster being true and the king
        /// being allowed to assign a post both rely on it matching the fixture's own player.
        /// </summary>
        static readonly ObjectId Me = new ObjectId("650000000000000000000001");

        /// <summary>
        /// Serializes one official post for a 王城信息 reply. ModelId takes the first model row, so the
        /// model table must be loaded and non-empty, or ItemList[0] throws.
        /// </summary>
        static Dictionary<byte, object> Post(byte positionId, ObjectId player, string name) =>
            NetworkDataContract<PlayerOfficialPositionItemEntity>.Serialize(new PlayerOfficialPositionItemEntity
            {
                PositionId = positionId, PlayerId = player, PlayerName = name, ModelId = MetaTable<ModelObject>.ItemList[0].Id,
            });

        [Fact]
        public void SiegeHome_ShowsKingAndOfficials_TheKingAssignsAPost()
        {
            client.EnterLevel();
            // Post 201 becomes the king, 202 the one positive post and 203 the one negative post,
            // as asserted below. Me holds 201, so the local player is king here.
            var king = client.Push(SubEventCode.攻城战_王城信息, new Dictionary<byte, object>
            {
                [1] = new[] { Post(201, Me, "Hero"), Post(202, ObjectId.Empty, null), Post(203, ObjectId.Empty, null) },
            });
            var member = NetworkDataContract<PlayerBaseInfo>.Serialize(new PlayerBaseInfo
            {
                PlayerId = new ObjectId("650000000000000000000002"), PlayerName = "乙", FactionName = "蜀", ModelId = MetaTable<ModelObject>.ItemList[0].Id,
            });
            var members = client.Push(SubEventCode.攻城战_分配官职_人员列表, new Dictionary<byte, object> { [1] = new[] { member } });
            // Each request the view sends while the callback runs is answered with the reply
            // mapped to its operation code.
            client.WithEvents(new Dictionary<OperationEventCode, Reply> { [OperationEventCode.攻城战_王城信息] = king, [OperationEventCode.攻城战_分配官职_人员列表] = members }, () =>
            {
                var home = 视图_攻城战_首页.Instance;
                home.View.Show();
                // Replies arrive asynchronously, so the view is polled until the king's name
                // appears before anything else is asserted.
                ClientFixture.Until(() => home.KingVm.PlayerName == "Hero");
                Assert.Equal("皇帝", home.KingVm.PositionName);
                Assert.Equal("丞相", home.PositiveOfficialPositionList.Single().PositionName);
                Assert.Equal("奸臣", home.NegativeOfficialPositionList.Single().PositionName);
                Assert.False(home.PositiveOfficialPositionList[0].IsAssigned);

                // Assigning a vacant post switches to the member-list tab and requests 分配官职_人员列表,
                // which is answered with the single member above.
                home.PositiveOfficialPositionList[0].AssignCommand.Execute();
                ClientFixture.Until(() => home.PlayerList.Count == 1);
                Assert.Equal(视图_攻城战_首页.CityPageTab.分配官职_帮派成员列表, home.PageTab);
                home.PlayerList[0].ClickCommand.Execute();
                Assert.True(home.HasTargetPlayer);
                home.确认分配官职();
                // The request carries the chosen member's id at key 1 and the clicked post at key
                // 2. Post 202 is the positive post from the king reply.
                ClientFixture.Until(() => client.LastSent(OperationEventCode.攻城战_分配官职) != null);
                var sent = client.LastSent(OperationEventCode.攻城战_分配官职);
                Assert.Equal(new ObjectId("650000000000000000000002"), sent.Parameters[1]);
                // Parameters hold boxed values, so the expected post must be a byte; a boxed int
                // 202 would not equal a boxed byte.
                Assert.Equal((byte)202, sent.Parameters[2]);
            });
        }

        /// <summary>长安, the 凉州 city of the shipped 47城池.</summary>
        const short City = 301;

        /// <summary>
        /// Built afresh on each call. Key 10 is Me, so the row is expected to show IsMaster; key 9
        /// gives the faction and key 2 the status.
        /// </summary>
        Reply Cities() => client.Push(SubEventCode.攻城战_城池列表, new Dictionary<byte, object>
        {
            [1] = new[] { new Dictionary<byte, object> { [1] = City, [2] = (byte)CityStatus.战斗中, [4] = "银两", [9] = "蜀", [10] = Me, [11] = "Hero" } },
        });

        /// <summary>The siege home on the 凉州 tab, the server listing one city held by the player.</summary>
        static 视图_攻城战_首页 HomeWithCity()
        {
            var home = 视图_攻城战_首页.Instance;
            home.View.Show();
            // Selecting "凉州" requests the city list for region 4, as the next test asserts.
            home.ClickPageTab("凉州");
            ClientFixture.Until(() => home.CityList.Count == 1);
            return home;
        }

        [Fact]
        public void SiegeHome_ARegionTabListsItsCities_ClaimsRewardAndSalary_OnlyTheKingAssigns()
        {
            client.EnterLevel();
            var otherKing = client.Push(SubEventCode.攻城战_王城信息, new Dictionary<byte, object>
            {
                [1] = new[] { Post(201, new ObjectId("650000000000000000000002"), "乙"), Post(202, ObjectId.Empty, null) },
            });
            client.WithEvents(new Dictionary<OperationEventCode, Reply> { [OperationEventCode.攻城战_城池列表] = Cities(), [OperationEventCode.攻城战_王城信息] = otherKing }, () =>
            {
                var home = HomeWithCity();
                // The region goes out as a byte; 4 as an int would not compare equal to the boxed
                // value.
                Assert.Equal((byte)4, client.LastSent(OperationEventCode.攻城战_城池列表).Parameters[1]);
                var city = home.CityList[0];
                Assert.Equal(("长安", "蜀", true, CityStatus.战斗中), (city.Name, city.FactionName, city.IsMaster, city.CityStatus));

                // Only the salary request is waited for, and the award request is checked without
                // a wait. The award request therefore has to be sent before the salary one.
                city.GetAwardCommand.Execute();
                home.领取工资();
                ClientFixture.Until(() => client.LastSent(OperationEventCode.攻城战_领取工资) != null);
                Assert.Equal(City, client.LastSent(OperationEventCode.攻城战_领取奖励).Parameters[1]);

                // Another player is king: a post can't be assigned.
                home.ClickPageTab("王城");
                // Waiting on KingVm.Entity as well makes the assign check run against otherKing,
                // where someone else holds 201.
                ClientFixture.Until(() => home.PositiveOfficialPositionList.Count == 1 && home.KingVm.Entity != null);
                home.PositiveOfficialPositionList[0].AssignCommand.Execute();
                Assert.Equal("只有国王才能分配官职", ClientFixture.LastBubble);
                // The refusal leaves the tab unchanged instead of moving to the member list.
                Assert.Equal(视图_攻城战_首页.CityPageTab.王城, home.PageTab);
            });
        }

        [Fact]
        public void CityDetail_OpenedFromACityRow_SendsWithdrawsAndSpeedsUpAHero_ListsAttackersAndReports()
        {
            client.EnterLevel();
            var model = MetaTable<ModelObject>.ItemList[0];
            var hero = new ObjectId("650000000000000000000009");
            var battle = new ObjectId("650000000000000000000010");
            // Status 开战中 here is expected to read "战斗中". Keys 7 and 8 make the red side read
            // "蜀(攻击方5人)".
            var detail = client.Push(SubEventCode.攻城战_城池详情, new Dictionary<byte, object> { [1] = City, [2] = (byte)CityStatus.开战中, [3] = (short)60, [5] = "魏", [6] = (short)3, [7] = "蜀", [8] = (short)5 });
            var attackers = client.Push(SubEventCode.攻城战_进攻列表, new Dictionary<byte, object>
            {
                [1] = new[] { new Dictionary<byte, object> { [1] = hero, [2] = model.Id, [3] = (byte)CityAnimalStatus.进攻中, [4] = (short)30, [5] = "关羽", [6] = "蜀", [7] = "乙" } },
            });
            var mine = client.Push(SubEventCode.攻城战_我的武将, new Dictionary<byte, object>
            {
                [1] = new[] { new Dictionary<byte, object> { [1] = hero, [2] = model.Id, [3] = "关羽", [4] = (byte)CityAnimalStatus.空闲中 } },
            });
            var reports = client.Push(SubEventCode.攻城战_城池战报, new Dictionary<byte, object> { [1] = new[] { new Dictionary<byte, object> { [1] = battle, [2] = "蜀军攻下长安" } } });
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.攻城战_城池列表] = Cities(), [OperationEventCode.攻城战_城池详情] = detail, [OperationEventCode.攻城战_进攻列表] = attackers,
                [OperationEventCode.攻城战_我的武将] = mine, [OperationEventCode.攻城战_战报列表] = reports,
                // The hero sent out joins the attack list: 1 id, 2 position, 3 model, 4 status, 5 seconds, 6 name, 7 faction, 8 owner, 9 star, 10 power.
                [OperationEventCode.攻城战_出战] = client.Push(SubEventCode.攻城战_进攻列表_添加, new Dictionary<byte, object>
                {
                    [1] = hero, [2] = (short)1, [3] = model.Id, [4] = (byte)CityAnimalStatus.进攻中, [5] = (short)30, [6] = "关羽", [7] = "蜀", [8] = "Hero", [9] = (byte)3, [10] = 900,
                }),
            }, () =>
            {
                HomeWithCity().CityList[0].ClickCommand.Execute();
                var city = 视图_攻城战_城池详情.Instance;
                ClientFixture.Until(() => city.View.IsVisible && city.AttackList.Count == 1 && city.CityStatusString == "战斗中");
                Assert.Equal("长安", city.CityName);
                Assert.Equal("蜀(攻击方5人)", city.RedFactionString);
                Assert.Equal(("关羽", "乙"), (city.AttackList[0].AnimalName, city.AttackList[0].OwnerName));

                city.ClickPageTab("我的武将");
                ClientFixture.Until(() => city.MyList.Count == 1);
                // Three requests go out in this order. Waiting for the last one, the speed-up, is
                // what lets the 出战 and 撤回 checks run without their own wait.
                city.MyList[0].AttackCommand.Execute();
                city.MyList[0].CancelCommand.Execute();
                city.MyList[0].SpeedUpCommand.Execute();
                ClientFixture.Until(() => client.LastSent(OperationEventCode.攻城战_使用加速道具) != null);
                // City is a short, so key 1 of 出战 must be sent as a boxed short to match.
                Assert.Equal(new object[] { City, hero }, new[] { client.LastSent(OperationEventCode.攻城战_出战).Parameters[1], client.LastSent(OperationEventCode.攻城战_出战).Parameters[2] });
                Assert.Equal(hero, client.LastSent(OperationEventCode.攻城战_撤回).Parameters[1]);
                Assert.Equal(hero, client.LastSent(OperationEventCode.攻城战_使用加速道具).Parameters[1]);
                // The 出战 reply pushes 进攻列表_添加, which appends the hero after the existing attacker.
                // Key 9 of that push supplies the star of 3.
                ClientFixture.Until(() => city.AttackList.Count == 2);
                Assert.Equal(3, city.AttackList[1].Star);

                city.ClickPageTab("战报");
                ClientFixture.Until(() => city.LogList.Count == 1);
                Assert.Equal("蜀军攻下长安", city.LogList[0].Content);
                city.LogList[0].ClickCommand.Execute();
                ClientFixture.Until(() => client.LastSent(OperationEventCode.攻城战_战报详情) != null);
                Assert.Equal(battle, client.LastSent(OperationEventCode.攻城战_战报详情).Parameters[1]);
            });
        }

        [Fact]
        public void UnderAttackAlert_ShowsTheCityAndOpensItsDetail()
        {
            client.EnterLevel();
            var alert = 视图_攻城战_被攻击提醒.Instance;
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.攻城战_进攻列表] = client.Push(SubEventCode.OnAttackedAlram, new Dictionary<byte, object> { [1] = City }),
            }, () =>
            {
                // The alert comes as a push; here it rides on the answer to a request the test makes the client send.
                NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_进攻列表, City);
                ClientFixture.Until(() => alert.View.IsVisible);
                Assert.Equal("长安", alert.CityName);
                alert.ClickCommand.Execute();
                // Clicking the alert closes it and opens the detail of the same city.
                ClientFixture.Until(() => !alert.View.IsVisible && 视图_攻城战_城池详情.Instance.View.IsVisible);
                Assert.Equal("长安", 视图_攻城战_城池详情.Instance.CityName);
            });
        }

        [Fact]
        public void AttackPoint_ShowsTheAnnouncementSetBeforeIt()
        {
            client.EnterLevel();
            // The announcement is a static that is set before Show, and the view is expected to
            // pick it up when shown.
            视图_攻城战_进攻据点.Announcement = new AnnouncementObject { title = "据点", content = "明日开战" };
            视图_攻城战_进攻据点.Instance.View.Show();
            ClientFixture.Until(() => 视图_攻城战_进攻据点.Instance.Title == "据点");
            Assert.Equal("明日开战", 视图_攻城战_进攻据点.Instance.Content);
        }

        [Fact]
        public void ImperialCity_AttackWithChosenHeroes_Rally_MyTroopsAndReports_NoHeroChosenIsRefused()
        {
            client.EnterLevel();
            var hero = new ObjectId("650000000000000000000051");
            var heroes = client.Push(SubEventCode.皇城争夺战_可用武将列表, new Dictionary<byte, object>
            {
                [1] = new[] { NetworkDataContract<KingBattleAnimalContract>.Serialize(new KingBattleAnimalContract { Id = hero, AnimalType = 101, Name = "关羽", Star = 3, Power = 900 }) },
            });
            var troops = client.Push(SubEventCode.皇城争夺战_我的部队_全量刷新, new Dictionary<byte, object>
            {
                [1] = new[] { NetworkDataContract<KingBattleMarchContract>.Serialize(new KingBattleMarchContract { Id = hero, OwnerName = "Hero", FactionName = "蜀", AnimalAmount = 1, Second = 30 }) },
            });
            var reports = client.Push(SubEventCode.皇城争夺战_战报列表, new Dictionary<byte, object>
            {
                [1] = new[] { NetworkDataContract<KingBattleLogContract>.Serialize(new KingBattleLogContract { BattleId = hero, BlueFactionName = "魏", RedFactionName = "蜀" }) },
            });
            client.WithEvents(new Dictionary<OperationEventCode, Reply>
            {
                [OperationEventCode.皇城武将_余留武将列表] = heroes, [OperationEventCode.皇城信息_我的部队] = troops, [OperationEventCode.皇城信息_战报列表] = reports,
            }, () =>
            {
                var city = 视图_皇城争夺战.Instance;
                city.View.Show();
                // Attacking with no hero chosen is refused with a bubble and closes the hero
                // panel, so the panel is reopened below.
                city.点击发起进攻按钮();
                ClientFixture.Until(() => city.AnimalList.Count == 1 && city.显示我的武将);
                city.确认发起进攻();
                Assert.Equal("请选择至少一个武将", ClientFixture.LastBubble);
                Assert.False(city.显示我的武将);

                city.点击发起进攻按钮();
                ClientFixture.Until(() => city.AnimalList.Count == 1 && city.显示我的武将);
                city.AnimalList[0].SelectCommand.Execute();
                city.确认发起进攻();
                // The wait below covers both the rally and the cancel requests. The earlier 发起进攻
                // request is then checked without its own wait.
                city.点击发起集结按钮();
                city.点击取消集结按钮();
                ClientFixture.Until(() => client.LastSent(OperationEventCode.帮派集结_撤销集结) != null && client.LastSent(OperationEventCode.帮派集结_发起集结) != null);
                // 发起进攻 carries the selected hero ids as an ObjectId array at key 1.
                Assert.Equal(new[] { hero }, (ObjectId[])client.LastSent(OperationEventCode.皇城信息_发起进攻).Parameters[1]);

                city.ClickPageTab("我的");
                ClientFixture.Until(() => city.我的部队.Count == 1);
                Assert.Equal(("Hero", "蜀"), (city.我的部队[0].LeaderName, city.我的部队[0].FactionName));
                city.ClickPageTab("战报");
                ClientFixture.Until(() => city.战报列表.Count == 1);
                Assert.Equal(("魏", "蜀"), (city.战报列表[0].BlueFactionName, city.战报列表[0].RedFactionName));
            });
        }

        [Fact]
        public void PalaceChallengeInput_SendsThePlayerAndGold_ANegativeAmountStaysOpen()
        {
            client.EnterLevel();
            var input = 视图_皇宫挑战输入框.Instance;
            视图_皇宫挑战输入框.Show();
            ClientFixture.Until(() => input.View.IsVisible && input.SubmitCommand != null);
            input.PlayerId = 12;
            // A negative amount is refused, and the dialog stays open.
            input.GoldAmount = -1;
            input.SubmitCommand.Execute();
            Assert.True(input.View.IsVisible);
            input.GoldAmount = 500;
            input.SubmitCommand.Execute();
            ClientFixture.Until(() => client.LastSent(OperationEventCode.GM_皇宫挑战) != null && !input.View.IsVisible);
            var sent = client.LastSent(OperationEventCode.GM_皇宫挑战).Parameters;
            // Both values are compared as boxed objects, so they must go out as ints.
            Assert.Equal((12, 500), (sent[1], sent[2]));
        }
    }
}
