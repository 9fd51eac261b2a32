/*
 * Drives the client's hero screens from inside the level: each fact opens a view, presses its
 * commands, waits with ClientFixture.Until for the view to show the replies it was given, then
 * checks the parameters of the requests the client sent. The reply tuples passed to WithEvents
 * pair an operation code with the sub-event pushed back and that push's parameters. HeroReplies
 * supplies the hero list, 关羽's detail and his gear, and each test appends to it or filters it.
 * OpenHeroes is the shared way into the hero panel and enters the level first. The two fixed ids
 * let the assertions tie a sent request to the hero it was meant for.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Xunit;

namespace Hope.Tests
{
    /// <summary>Hero jobs: the hero panel and its actions, recruiting.</summary>
    [Collection("client")]
    public class HeroTests : LevelJobTests
    {
        public HeroTests(ClientFixture client) : base(client) { }

        /// <summary>
        /// Fixed ids let the assertions compare what the client sends against a known hero. GuanYu
        /// comes first in the list reply, so he is the hero selected when the panel opens.
        /// </summary>
        static readonly ObjectId GuanYu = new ObjectId("650000000000000000000011"), ZhangFei = new ObjectId("650000000000000000000012");

        /// <summary>
        /// Both heroes get the same 101 and 10, so only the id and the name tell them apart in the
        /// views.
        /// </summary>
        static Dictionary<byte, object> Hero(ObjectId id, string name) => P((0, id), (1, (short)101), (2, name), (3, 10));

        /// <summary>The hero list (关羽, 张飞), the detail of 关羽 and its gear on every part.</summary>
        static (OperationEventCode, SubEventCode, Dictionary<byte, object>)[] HeroReplies(params (OperationEventCode, SubEventCode, Dictionary<byte, object>)[] more) =>
            new[]
            {
                (OperationEventCode.武将_列表, SubEventCode.武将_列表, P((1, new[] { Hero(GuanYu, "关羽"), Hero(ZhangFei, "张飞") }))),
                (OperationEventCode.武将_详情, SubEventCode.武将_详情, P((0, GuanYu), (2, "关羽"), (3, 10), (6, 250L), (7, 1000L), (10, (byte)2),
                    (11, new CreatureAttribute { Ap = 30, Hp = 50, HpMax = 100, Mp = 1, MpMax = 4 }))),
                (OperationEventCode.武将_装备_列表, SubEventCode.武将_装备_列表, Gear(0)),
            }.Concat(more).ToArray();

        /// <summary>A refine-needs push: can refine, 12 and 5 pearls held, the gains kept and, if any, those not yet saved.</summary>
        static Dictionary<byte, object> RefineNeeds(int kept, int unsaved = 0)
        {
            // The gains kept go under key 4. Key 5 is set only when unsaved is non-zero, so the
            // view has unsaved gains only in that case. For example, RefineNeeds(15, 30) keeps 15
            // and leaves 30 unsaved, and UnsavedGain then shows "30".
            var needs = P((1, true), (2, 12), (3, 5), (6, 50), (4, new object[] { new IntItem { Id = Attack, V = kept } }));
            if (unsaved != 0) needs[5] = new object[] { new IntItem { Id = Attack, V = unsaved } };
            return needs;
        }

        [Fact]
        public void RefineHeroEquipment_RefinesTheChosenPartThenSavesTheNewGains()
        {
            // A single piece of gear: the weapon part at level 30. The Where filter below drops
            // HeroReplies' own gear reply so that this one and the refine-needs push answer the
            // gear-list request in its place.
            var gear = P((1, new[] { P((1, (byte)EquipmentPartTypeCode.武器), (2, (byte)30), (3, (short)0), (4, (short)0)) }));
            WithEvents(() =>
            {
                var heroes = OpenHeroes();
                // The weapon slot must have its level 30 from the gear reply before it is clicked;
                // otherwise the click would act on an empty slot.
                ClientFixture.Until(() => heroes.武器.Level == 30);
                // A normal slot's click opens the upgrade view; its current equipment opens the gear library, whose refine button opens the refine view.
                heroes.武器.ClickCommand.Execute();
                Assert.True(视图_武将装备升级.Instance.View.IsVisible);
                视图_武将装备升级.Instance.ClickEquipmentMeta.Execute();
                视图_装备库.Instance.ZBRefineCommand.Execute();
                var view = 视图_武将装备炼化.Instance;
                Assert.True(view.View.IsVisible);
                Assert.False(视图_武将装备升级.Instance.View.IsVisible);
                // The refine view fills in only after its replies arrive. RefineGain holds one
                // entry, the kept gain of 15 from RefineNeeds(15).
                ClientFixture.Until(() => view.RefineGain.Count == 1 && view.Name == "青锋剑");
                Assert.Equal("关羽", view.AnimalName);
                Assert.Equal(UnityEngine.Color.green, view.TextColor1);
                // Opening the refine view asks for the gear list again, for the hero selected in
                // the panel.
                Assert.Equal(GuanYu, client.LastSent(OperationEventCode.武将_装备_列表).Parameters[1]);

                // Turning the advanced mode on is what makes the second sent parameter true in the
                // assertion below.
                view.设置高级炼化(true);
                view.炼化装备();
                ClientFixture.Until(() => view.HasUnsaved);
                var refine = client.LastSent(OperationEventCode.武将_装备_炼化);
                // The expected values are the weapon part, true for the advanced mode, then false.
                Assert.Equal(new object[] { (byte)EquipmentPartTypeCode.武器, true, false }, new[] { refine.Parameters[1], refine.Parameters[2], refine.Parameters[3] });
                // After the refine reply, RefineNeeds(15, 30) puts 30 among the unsaved gains.
                Assert.Equal("30", view.UnsavedGain.Single().GainValue);

                // The save reply, RefineNeeds(30), has no unsaved entry, so HasUnsaved turns false
                // and the kept gain becomes "30".
                view.保存属性();
                ClientFixture.Until(() => !view.HasUnsaved);
                Assert.Equal((byte)EquipmentPartTypeCode.武器, client.LastSent(OperationEventCode.武将_装备_保存炼化属性).Parameters[1]);
                Assert.Equal("30", view.RefineGain.Single().GainValue);
            },
            HeroReplies().Where(r => r.Item1 != OperationEventCode.武将_装备_列表).Concat(new[]
            {
                (OperationEventCode.武将_装备_列表, SubEventCode.武将_装备_列表, gear),
                (OperationEventCode.武将_装备_列表, SubEventCode.武将_装备_炼化需求, RefineNeeds(15)),
                (OperationEventCode.武将_装备_炼化, SubEventCode.武将_装备_炼化需求, RefineNeeds(15, 30)),
                (OperationEventCode.武将_装备_保存炼化属性, SubEventCode.武将_装备_炼化需求, RefineNeeds(30)),
            }).ToArray());
        }

        /// <summary>
        /// Waits for both list entries and for 关羽's detail, so callers start with the first hero
        /// selected and his detail loaded.
        /// </summary>
        视图_武将 OpenHeroes()
        {
            EnterLevel();
            var view = 视图_武将.Instance;
            view.View.Show();
            ClientFixture.Until(() => view.ViewModelList.Count == 2 && view.AnimalName == "关羽");
            return view;
        }

        [Fact]
        public void Heroes_ListAndDetail_DeployFollowStarUpTrainAndDelete()
        {
            WithEvents(() =>
            {
                var view = OpenHeroes();
                Assert.True(view.ViewModelList[0].Selected);
                // 0.25 follows from the detail reply's 250 under key 6 and 1000 under key 7 (250 /
                // 1000). The 30 is the Ap of the CreatureAttribute under key 11.
                Assert.Equal(0.25f, view.ExpProgress);
                Assert.Equal(30, view.Ap);

                // The reply echoes 关羽's id with true, which is what turns the list entry Active.
                view.SetAnimalActive(true);
                ClientFixture.Until(() => view.ViewModelList[0].Active);
                Assert.Equal(true, client.LastSent(OperationEventCode.武将_设置参战).Parameters[2]);
                view.SetAnimalFollow(true);
                ClientFixture.Until(() => view.IsFollow);

                // All three commands are sent without waiting. Only the delete changes the list,
                // so the wait below needs just the one push that drops 关羽, and the asserts then
                // read the last request of each kind.
                view.武将升星();
                view.修炼_速度();
                view.删除武将();
                ClientFixture.Until(() => view.ViewModelList.Count == 1);
                Assert.Equal(GuanYu, client.LastSent(OperationEventCode.武将_升星).Parameters[1]);
                // The speed training is sent as AnimalEntityCode.Sp under key 2.
                Assert.Equal((byte)AnimalEntityCode.Sp, client.LastSent(OperationEventCode.修炼).Parameters[2]);
                Assert.Equal(GuanYu, client.LastSent(OperationEventCode.武将_删除).Parameters[1]);
                // The first left is selected, and its detail asked for.
                Assert.Equal("张飞", view.ViewModelList.Single(h => h.Selected).AnimalName);
                Assert.Equal(ZhangFei, UiState.SelectedAnimal.Id);
            },
            HeroReplies(
                (OperationEventCode.武将_设置参战, SubEventCode.武将_设置参战, P((1, GuanYu), (2, true))),
                (OperationEventCode.武将_设置跟随, SubEventCode.武将_设置跟随, P((1, GuanYu), (2, true))),
                (OperationEventCode.武将_删除, SubEventCode.武将_删除, P((1, GuanYu)))));
        }

        [Fact]
        public void Recruit_ShowsTheOffer_RecruitsOnceThenShowsTheHeroGained_AndRefusesARepeatUntilAnswered()
        {
            WithEvents(() =>
            {
                EnterLevel();
                // The basic-info reply sets Price from key 5 (10), PropAmount from key 3 (2),
                // RemainCount from key 7 (5) and Free from key 8. Its faction under key 1 is 中立,
                // and the view treats that as having no faction.
                var view = 视图_武将招募.Instance;
                view.View.Show();
                ClientFixture.Until(() => view.Price == 10);
                Assert.Equal(2, view.PropAmount);
                Assert.Equal(5, view.RemainCount);
                Assert.True(view.Free);
                Assert.False(view.HasCountry);
                // The free-recruit countdown runs from the server's remaining 600 seconds.
                ClientFixture.Until(() => view.TimeString == "00:09:59");

                view.选择阵营("蜀");
                Assert.Equal("蜀国阵营", view.RangeName);
                // The fixture's client is shared across the collection, so the count is taken as a
                // baseline rather than expected to be zero.
                int sent = client.SentCount(OperationEventCode.武将_招募_一次);
                // The second press comes before the first reply has been handled.
                view.TestAdd();
                view.TestAdd();
                ClientFixture.Until(() => 视图_获得武将提示.Instance.View.IsVisible);
                Assert.Equal("关羽", 视图_获得武将提示.Instance.AnimalName);
                // The recruit reply gained a single hero, so there is no next one to page to.
                Assert.False(视图_获得武将提示.Instance.HasNext);
                // The second press was refused while the first was pending: one recruit went out.
                Assert.Equal(sent + 1, client.SentCount(OperationEventCode.武将_招募_一次));
                // The faction chosen with 选择阵营("蜀") goes out as parameter 1.
                Assert.Equal((byte)CountryTypeCode.蜀, client.LastSent(OperationEventCode.武将_招募_一次).Parameters[1]);
                Assert.Equal(true, client.LastSent(OperationEventCode.武将_招募_一次).Parameters[2]);

                // Clicking the gained-hero popup closes it; the assert runs right after, without
                // waiting.
                视图_获得武将提示.Instance.ClickCommand.Execute();
                Assert.False(视图_获得武将提示.Instance.View.IsVisible);

                // Reopened, the faction filter and its label are back to all.
                view.View.Hide();
                view.View.Show();
                Assert.Equal((CountryTypeCode.无, "全部阵营"), (view.Country, view.RangeName));
            },
            (OperationEventCode.武将_招募_基本信息, SubEventCode.武将_招募_基本信息, P((1, (byte)CountryTypeCode.中立), (3, 2), (4, (short)600), (5, 10), (7, 5), (8, true))),
            (OperationEventCode.武将_招募_一次, SubEventCode.提示_获得武将, P((1, (short)101), (2, true))),
            (OperationEventCode.武将_招募_一次, SubEventCode.武将_招募_一次, P()));
        }

        [Fact]
        public void Teams_ShowSlotsAndBench_DeployToAPickedSlot_WithdrawAndSwitchTeam()
        {
            // 关羽 is benched (空闲) and 张飞 holds 前排1, so the bench list has one entry and the 前排1
            // slot shows 张飞 as ready.
            var team = P((1, (byte)1), (2, new[]
            {
                P((1, GuanYu), (2, "关羽"), (3, 10), (5, (short)101), (6, (byte)TeamPositionCode.空闲)),
                P((1, ZhangFei), (2, "张飞"), (3, 12), (5, (short)101), (6, (byte)TeamPositionCode.前排1)),
            }));
            WithEvents(() =>
            {
                EnterLevel();
                var view = 视图_武将队伍.Instance;
                view.View.Show();
                ClientFixture.Until(() => view.ViewModelList.Count == 1);
                var front1 = view.TeamItemList.Single(t => t.TeamPosition == TeamPositionCode.前排1);
                var front2 = view.TeamItemList.Single(t => t.TeamPosition == TeamPositionCode.前排2);
                Assert.Equal(("张飞", true), (front1.AnimalName, front1.IsReady));
                // The 后排3 slot holds the player's own character rather than a hero from the reply.
                Assert.Equal("主角", view.TeamItemList.Single(t => t.TeamPosition == TeamPositionCode.后排3).AnimalName);

                // A bench hero goes nowhere before a slot is picked, and the character's slot stays.
                int deploys = client.SentCount(OperationEventCode.武将队伍_武将上阵);
                // Deploy requests are counted from this baseline, so a deploy sent by mistake here
                // would show up in the count.
                view.ViewModelList[0].ClickCommand.Execute();
                Assert.Equal("请首先在右侧选择武将出战位置", ClientFixture.LastBubble);
                view.TeamItemList.Single(t => t.TeamPosition == TeamPositionCode.后排3).ClickCommand.Execute();
                Assert.Equal("主角位置不可替换", ClientFixture.LastBubble);

                // Picking 前排2 first makes the next bench click deploy 关羽 to that slot.
                front2.ClickCommand.Execute();
                view.ViewModelList[0].ClickCommand.Execute();
                ClientFixture.Until(() => client.SentCount(OperationEventCode.武将队伍_武将上阵) == deploys + 1);
                var deploy = client.LastSent(OperationEventCode.武将队伍_武将上阵);
                Assert.Equal((GuanYu, (byte)TeamPositionCode.前排2), ((ObjectId)deploy.Parameters[1], deploy.Parameters[2]));

                // Clicking a filled slot empties it at once, before any reply, and sends a
                // withdraw for 前排1, which the last assert checks.
                front1.ClickCommand.Execute();
                Assert.Equal(("未分配", false), (front1.AnimalName, front1.IsReady));
                view.ClickPageTab("队伍2");
                // The ?. guard lets the wait poll before any team switch has been sent. Choosing
                // the "队伍2" tab sends 2.
                ClientFixture.Until(() => client.LastSent(OperationEventCode.武将队伍_切换激活状态)?.Parameters[1] is byte b && b == 2);
                Assert.Equal((byte)TeamPositionCode.前排1, client.LastSent(OperationEventCode.武将队伍_武将下阵).Parameters[1]);
            },
            (OperationEventCode.武将队伍_队伍信息, SubEventCode.武将队伍_队伍信息, team));
        }

        [Fact]
        public void RerollHeroSkills_RefusedBelowLevel30_RerollsWithLocksAndMode_ThenSaves()
        {
            // Key 1 holds the current spells and key 2 the unsaved ones, which are empty unless
            // asked for. Keys 3 and 4 become CurrentPropAmount 5 and TargetPropAmount 2.
            Dictionary<byte, object> Needs(bool unsaved) => P((1, new object[] { new ByteItem { Id = Spell, V = 1 } }),
                (2, unsaved ? new object[] { new ByteItem { Id = Spell, V = 2 } } : new object[0]), (3, 5), (4, 2));
            WithEvents(() =>
            {
                var heroes = OpenHeroes();
                // 关羽's detail has level 10, so the button is refused with a bubble and the re-roll
                // view stays hidden.
                heroes.点击技能洗练按钮();
                Assert.Equal("武将30级后开启洗练技能", ClientFixture.LastBubble);
                var view = 视图_武将洗练技能.Instance;
                Assert.False(view.View.IsVisible);

                // At level 30 the button opens the re-roll view.
                var detail = client.Replies.Events[(short)OperationEventCode.武将_详情];
                // This edits the detail reply already registered, in place. Clicking the hero asks
                // for the detail again, and the reply now carries level 30.
                detail.Events[0].Parameters[3] = 30;
                heroes.ViewModelList[0].ClickCommand.Execute();
                ClientFixture.Until(() => heroes.ViewModelList[0].Level == 30);
                heroes.点击技能洗练按钮();
                Assert.True(view.View.IsVisible);
                ClientFixture.Until(() => view.RandomSpells.Count == 1);
                Assert.Equal(("关羽", 5, 2), (view.AnimalName, view.CurrentPropAmount, view.TargetPropAmount));
                Assert.False(view.HasUnsaved);

                // Locking the first spell sets the first of the five lock flags sent under key 4.
                view.LockList[0].ClickCommand.Execute();
                view.切换高级洗练();
                // The 切换高级洗练 toggle above is what makes key 3 true and key 2 false in the reroll
                // request.
                view.开始洗练();
                ClientFixture.Until(() => view.HasUnsaved && view.UnsavedRandomSpells.Count == 1);
                var reroll = client.LastSent(OperationEventCode.武将_洗练技能);
                Assert.Equal((GuanYu, false, true), ((ObjectId)reroll.Parameters[1], reroll.Parameters[2], reroll.Parameters[3]));
                Assert.Equal(new[] { true, false, false, false, false }, reroll.Parameters[4]);

                // The save reply is Needs(false), so the unsaved spells clear and HasUnsaved turns
                // false.
                view.保存新技能();
                ClientFixture.Until(() => !view.HasUnsaved);
                Assert.Equal(GuanYu, client.LastSent(OperationEventCode.武将_保存洗练技能).Parameters[1]);
            },
            HeroReplies(
                (OperationEventCode.武将_洗练技能_需求, SubEventCode.武将_洗练技能_需求, Needs(false)),
                (OperationEventCode.武将_洗练技能, SubEventCode.武将_洗练技能_需求, Needs(true)),
                (OperationEventCode.武将_保存洗练技能, SubEventCode.武将_洗练技能_需求, Needs(false))));
        }

        [Fact]
        public void RefineDivineWeapon_ListsTheWeaponsPicksTheMarkedOne_RefinesAndSaves()
        {
            var sword = new ObjectId("650000000000000000000031");
            // These needs keep the gains under key 3 and the unsaved ones under key 4, unlike the
            // keys 4 and 5 that RefineNeeds uses for hero gear.
            Dictionary<byte, object> Needs(int kept, int unsaved = 0)
            {
                var needs = P((1, true), (2, 12), (3, new object[] { new IntItem { Id = Attack, V = kept } }));
                if (unsaved != 0) needs[4] = new object[] { new IntItem { Id = Attack, V = unsaved } };
                return needs;
            }
            WithEvents(() =>
            {
                EnterLevel();
                var view = 视图_神兵炼化.Instance;
                view.View.Show();
                ClientFixture.Until(() => view.RefineGain.Count == 1);
                // The list reply marks the sword under key 2 and gives 4 under key 3, which the
                // view shows as LuckAmount.
                Assert.Equal((byte)4, view.LuckAmount);
                Assert.Equal(("一级神兵", "二级神兵"), (view.Label0, view.LabelTarget));
                // The needs are asked for the weapon the list marked, with no pick made in the
                // view.
                Assert.Equal(sword, client.LastSent(OperationEventCode.神兵_获取炼化需求).Parameters[1]);
                Assert.Equal(UnityEngine.Color.green, view.TextColor1);

                // The super mode makes the start request carry true as parameter 2.
                view.设置超级炼化();
                view.开始炼化();
                ClientFixture.Until(() => view.HasUnsaved);
                Assert.Equal((sword, true), ((ObjectId)client.LastSent(OperationEventCode.神兵_开始炼化).Parameters[1], client.LastSent(OperationEventCode.神兵_开始炼化).Parameters[2]));
                Assert.Equal("30", view.UnsavedGain.Single().GainValue);
                view.保存炼化属性();
                ClientFixture.Until(() => !view.HasUnsaved);
                Assert.Equal("30", view.RefineGain.Single().GainValue);
            },
            (OperationEventCode.道具_获取可炼化神兵列表, SubEventCode.道具_获取可炼化神兵列表,
                P((1, new[] { P((1, sword), (2, Sword)) }), (2, sword), (3, (byte)4))),
            (OperationEventCode.神兵_获取炼化需求, SubEventCode.神兵_获取炼化需求, Needs(15)),
            (OperationEventCode.神兵_开始炼化, SubEventCode.神兵_获取炼化需求, Needs(15, 30)),
            (OperationEventCode.神兵_保存炼化属性, SubEventCode.神兵_获取炼化需求, Needs(30)));
        }

        [Fact]
        public void RefineArtifact_ATopTierArtifactPickedAfterAnotherOffersNoRefine()
        {
            // The level 1 and level 2 昆仑镜 of 46仙器 (item ids 20001, 20002); level 2 is the top tier.
            var low = new ObjectId("650000000000000000000041");
            var top = new ObjectId("650000000000000000000042");
            WithEvents(() =>
            {
                EnterLevel();
                var view = 视图_仙器炼化.Instance;
                view.View.Show();
                // The list marks the level-1 item, so on opening the view offers a refine toward
                // the next tier.
                ClientFixture.Until(() => view.CanRefine && view.RefineGain.Count == 1);
                Assert.Equal("二阶仙器", view.LabelTarget);

                // Picking the top-tier item empties the gains, turns the refine off and clears the
                // target label, without any new request being answered.
                view.EquipmentList.Single(i => i.Id == top).SelectCommand.Execute();
                Assert.True(view.FullLevel);
                Assert.Equal((false, 0, null), (view.CanRefine, view.RefineGain.Count, view.LabelTarget));
            },
            (OperationEventCode.获取可炼化火凤羽, SubEventCode.道具_获取可炼化仙器列表,
                P((1, new[] { P((1, low), (2, (short)20001)), P((1, top), (2, (short)20002)) }), (2, low), (3, (byte)0))),
            (OperationEventCode.获取仙器炼化需求, SubEventCode.仙器_炼化需求,
                P((1, true), (2, 12), (3, new object[] { new IntItem { Id = Attack, V = 15 } }))));
        }

        [Fact]
        public void CampBonus_ShowsEachCampsBonusAndTheStarsOfItsHeroes()
        {
            WithEvents(() =>
            {
                // The view lists the hero types the meta holds when the level starts.
                EnterLevel();
                var view = 视图_武将_阵营加成.Instance;
                // The camp lists are built from the meta when the level starts, so the hero entry
                // can be fetched before the view is shown.
                var guanYu = view.蜀国列表.Single(h => h.Meta.Id == 101);
                view.View.Show();
                // The camp bonus reply gives 10, 25 and 0 under keys 1 to 3, shown as 0.1, 0.25
                // and 0. The hero entry's 150 becomes Amount 1.5, and its star is 6.
                ClientFixture.Until(() => view.蜀加成 == 0.25f);
                Assert.Equal((0.1f, 0f), (view.魏加成, view.吴加成));
                Assert.Equal((6, 1.5f, true), (guanYu.Star, guanYu.Amount, guanYu.ShowStarAmount));
            },
            (OperationEventCode.Code_142_CampBonusInfo, SubEventCode.Code_142_CampBonusInfo,
                P((1, 10), (2, 25), (3, 0), (4, 0), (5, new[] { P((1, (byte)101), (2, (byte)6), (3, 150)) }))));
        }

        [Fact]
        public void HeroBag_AnEmpty神兵SlotListsTheWeaponsForThatPartAndHero_AddingExpListsTheExpPills_TheNormalTabShowsEachPartsGear()
        {
            var sword = new ObjectId("650000000000000000000041");
            WithEvents(() =>
            {
                var heroes = OpenHeroes();
                // The gear from HeroReplies must be loaded in every slot before switching tabs, or
                // the weapon slot click could act on a slot still loading.
                ClientFixture.Until(() => heroes.EquipmentList.All(e => e.Ready));
                // On the 神兵 tab the weapon slot is empty, so its click opens the hero bag instead
                // of the upgrade view.
                heroes.切换神兵按钮.Execute();
                heroes.武器.ClickCommand.Execute();
                var bag = 视图_武将背包.Instance;
                ClientFixture.Until(() => bag.ViewModelList.Count == 1);
                Assert.True(bag.View.IsVisible);
                Assert.Equal("武将<color=orange>关羽</color>可用的", bag.Title1);
                var ask = client.LastSent(OperationEventCode.武将_背包_列表);
                // The bag request carries the equipment type, the part and the hero's id under
                // keys 2, 3 and 4.
                Assert.Equal(((byte)EquipmentTypeCode.神兵, (byte)EquipmentPartTypeCode.武器, GuanYu),
                    (ask.Parameters[2], ask.Parameters[3], (ObjectId)ask.Parameters[4]));
                Assert.Equal(sword, bag.ViewModelList[0].Id);

                // Adding exp lists the bag's 武将经验丹 (item 5004 of 29道具) for the hero.
                bag.View.Hide();
                heroes.添加经验值();
                // The wait passes only once the last bag request carries key 1, the item type,
                // which tells the exp request apart from the weapon request before it.
                ClientFixture.Until(() => client.LastSent(OperationEventCode.武将_背包_列表).Parameters.ContainsKey(1));
                Assert.Equal(((short)5004, GuanYu), ((short)client.LastSent(OperationEventCode.武将_背包_列表).Parameters[1], (ObjectId)client.LastSent(OperationEventCode.武将_背包_列表).Parameters[4]));

                // Back on the normal tab every slot shows its gear.
                heroes.切换普通装备按钮.Execute();
                // GearNames is what Gear(0) is expected to show, slot by slot.
                Assert.Equal(GearNames, heroes.EquipmentList.Select(e => e.Name));
            },
            HeroReplies((OperationEventCode.武将_背包_列表, SubEventCode.武将_背包_列表, P((1, new[] { P((0, sword), (2, Sword), (3, 1)) })))));
        }

        [Fact]
        public void GrowthPoints_TheHeroPanelHoldsItsPointEditor_WhichSavesAndResetsThePoints()
        {
            WithEvents(() =>
            {
                // The editor is a child component of the hero panel, and it must be the same
                // object the binding manager serves under "AnimalGainEditor".
                var editor = OpenHeroes().GetComponentInChildren<AnimalGainEditor>();
                Assert.Same(editor, Peppermint.DataBinding.BindingManager.Instance.GetSource("AnimalGainEditor"));
                editor.SavePoint();
                editor.ResetPoint();
                // The reset is sent after the save, so once the reset has arrived the save is
                // already among the received requests.
                ClientFixture.Until(() => client.Game.Received.Any(r => r.OperationCode == (byte)OperationCode.AnimalResetGainPoint));
                Assert.Contains(client.Game.Received, r => r.OperationCode == (byte)OperationCode.AnimalSavePoint);
            }, HeroReplies());
        }

        [Fact]
        public void RenameHero_StartsFromTheSelectedHeroAndSendsItsIdWithTheTypedName()
        {
            WithEvents(() =>
            {
                var view = OpenHeroes();
                // The rename view opens prefilled with the selected hero's name.
                view.武将改名();
                var rename = 视图_武将_改名.Instance;
                Assert.True(rename.View.IsVisible);
                Assert.Equal("关羽", rename.PlayerName);
                rename.PlayerName = "云长";
                rename.SubmitCommand.Execute();
                Assert.False(rename.View.IsVisible);
                // The ?. and the as string let the wait poll before any rename has gone out. The
                // typed name is sent as parameter 2 and the hero's id as parameter 1.
                ClientFixture.Until(() => client.LastSent(OperationEventCode.Code_141_AnimalModifyName)?.Parameters[2] as string == "云长");
                Assert.Equal(GuanYu, client.LastSent(OperationEventCode.Code_141_AnimalModifyName).Parameters[1]);
            }, HeroReplies());
        }
    }
}
