using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using UnityEngine;
using Assets.Scripts;
using Xunit;

namespace Hope.Tests
{
    /// <summary>Character growth jobs: the character panel, its equipment and name.</summary>
    [Collection("client")]
    public class CharacterTests : LevelJobTests
    {
        /// <summary>
        /// The character tests use the job helpers of LevelJobTests, such as WithEvents and the
        /// shared gear.
        /// </summary>
        public CharacterTests(ClientFixture client) : base(client) { }

        /// <summary>The character detail: 甲, type 1, level 12, a quarter of its exp and health, one gain.</summary>
        static Dictionary<byte, object> Detail() =>
            P((2, 7), (3, "甲"), (4, (byte)1), (5, 12), (6, 250L), (7, 1000L), (23, ""),
                (13, new CreatureAttribute { Ap = 40, Sp = 9, Hp = 30, HpMax = 120, Mp = 5, MpMax = 10, Df = 3, Mf = 2 }),
                (11, new object[] { new IntItem { Id = Attack, V = 15 } }));


        /// <summary>The equipment list: gear on every part, the weapon holding the level 1 轩辕剑.</summary>
        static Dictionary<byte, object> GearList() => Gear(Sword);

        /// <summary>Opens the character panel and waits for its gear; a click on a normal slot then picks that equipment.</summary>
        视图_角色 OpenPanel()
        {
            EnterLevel();
            var panel = 视图_角色.Instance;
            panel.View.Show();
            // The weapon shows level 30 only once the gear list push has arrived, so waiting on it
            // means the panel is filled.
            ClientFixture.Until(() => panel.武器.Level == 30);
            return panel;
        }

        [Fact]
        public void UpgradeEquipment_ShowsTheNeedsAndSendsTheUpgradeOfTheChosenPart()
        {
            // Gold is 80 against 100 needed, so it shows red. Prop 5001 is 3 held against 2
            // needed, so it shows green.
            var needs = P((1, 80), (2, 100), (3, new object[] { new PropRequirementItem { PropTypeId = 5001, RealAmount = 3, RequirementAmount = 2 } }));
            // The upgrade reply is a gear list push with the weapon part at level 31.
            var upgraded = P((1, new[] { P((1, (byte)EquipmentPartTypeCode.武器), (2, (byte)31)) }));
            // Each tuple pairs a request code with the sub-event pushed in answer and that event's
            // payload.
            WithEvents(() =>
            {
                var panel = OpenPanel();
                panel.武器.ClickCommand.Execute();
                Assert.Equal(10002, UiState.SelectedPlayerEquipment.Id);

                // A normal slot's click opens the upgrade view through its graph node.
                var view = 视图_角色装备升级.Instance;
                Assert.True(view.View.IsVisible);
                ClientFixture.Until(() => view.PropList.Count == 1);
                Assert.Equal("青锋剑", view.Name);
                Assert.Equal(31, view.NextLevel);
                Assert.Equal(100, view.TargetGold);
                Assert.Equal(Color.red, view.GoldColor);
                Assert.Equal(Color.green, view.PropList[0].TextColor);
                // The needs request names the clicked part.
                Assert.Equal((byte)EquipmentPartTypeCode.武器, client.LastSent(OperationEventCode.角色_装备_升级需求).Parameters[1]);

                view.升级装备();
                ClientFixture.Until(() => view.Level == 31);
                Assert.Equal((byte)EquipmentPartTypeCode.武器, client.LastSent(OperationEventCode.角色_装备_升级).Parameters[1]);
                Assert.False(view.HasNextLevel);
            },
            (OperationEventCode.角色_详情, SubEventCode.角色_详情, Detail()),
            (OperationEventCode.角色_装备_列表, SubEventCode.角色_装备_列表, GearList()),
            (OperationEventCode.角色_装备_升级需求, SubEventCode.角色_装备_升级需求, needs),
            (OperationEventCode.角色_装备_升级, SubEventCode.角色_装备_列表, upgraded));
        }

        /// <summary>A refine-needs push: can refine, 12 and 5 pearls held, the gains kept and, if any, those not yet saved.</summary>
        static Dictionary<byte, object> RefineNeeds(int kept, int unsaved = 0) =>
            unsaved == 0 ? P((1, true), (2, 12), (3, 5), (6, 50), (4, new object[] { new IntItem { Id = Attack, V = kept } }))
                : P((1, true), (2, 12), (3, 5), (6, 50), (4, new object[] { new IntItem { Id = Attack, V = kept } }), (5, new object[] { new IntItem { Id = Attack, V = unsaved } }));

        [Fact]
        public void EquipmentDetail_ShowsBaseAndRefinedGains_RefiningOpensOnlyFromLevel30()
        {
            // This is the weapon at level 29, one below the level from which refining opens.
            var gear29 = P((1, new[] { P((1, (byte)EquipmentPartTypeCode.武器), (2, (byte)29), (3, (short)0), (4, (short)0)) }));
            WithEvents(() =>
            {
                var panel = OpenPanel();
                panel.武器.ClickCommand.Execute();
                var detail = 视图_角色装备详情.Instance;
                detail.View.Show();
                ClientFixture.Until(() => detail.RefineGain.Count == 1);
                // The refine gain comes from the detail push, with one attack gain of 15.
                Assert.Equal(("青锋剑", "50"), (detail.EquipmentName, detail.BaseGain.Single().GainValue));
                Assert.Equal((byte)EquipmentPartTypeCode.武器, client.LastSent(OperationEventCode.角色_装备_详情).Parameters[1]);
                detail.点击装备炼化按钮();
                Assert.True(视图_角色装备炼化.Instance.View.IsVisible);

                // The stubbed list push is swapped, so hiding and showing the panel reloads the
                // weapon at level 29.
                client.Replies.Events[(short)OperationEventCode.角色_装备_列表].Events[0] = client.Replies.SubEvent((short)SubEventCode.角色_装备_列表, gear29);
                panel.View.Hide();
                panel.View.Show();
                ClientFixture.Until(() => panel.武器.Level == 29);
                panel.武器.ClickCommand.Execute();
                detail.点击装备炼化按钮();
                Assert.Equal("装备30级后开启炼化", ClientFixture.LastBubble);
            },
            (OperationEventCode.角色_详情, SubEventCode.角色_详情, Detail()),
            (OperationEventCode.角色_装备_列表, SubEventCode.角色_装备_列表, GearList()),
            (OperationEventCode.角色_装备_详情, SubEventCode.角色_装备_详情, P((1, new object[] { new IntItem { Id = Attack, V = 15 } }))));
        }

        [Fact]
        public void RefineEquipment_RefinesTheChosenPartThenSavesTheNewGains()
        {
            WithEvents(() =>
            {
                var panel = OpenPanel();
                panel.武器.ClickCommand.Execute();
                // From the upgrade view, the current equipment opens the gear library, whose refine button opens the refine view.
                视图_角色装备升级.Instance.ClickEquipmentMeta.Execute();
                视图_装备库.Instance.ZBRefineCommand.Execute();
                var view = 视图_角色装备炼化.Instance;
                Assert.True(view.View.IsVisible);
                // Opening the refine view closes the upgrade view.
                Assert.False(视图_角色装备升级.Instance.View.IsVisible);
                ClientFixture.Until(() => view.RefineGain.Count == 1);
                Assert.Equal("青锋剑", view.Name);
                Assert.Equal(Color.green, view.TextColor1);
                Assert.Equal(Color.red, view.TextColor2);
                Assert.False(view.HasUnsaved);

                // Advanced refining goes out as parameter 2 (true), and parameter 3 stays false.
                view.设置高级炼化(true);
                view.炼化装备();
                ClientFixture.Until(() => view.HasUnsaved);
                var refine = client.LastSent(OperationEventCode.角色_装备_炼化);
                Assert.Equal(new object[] { (byte)EquipmentPartTypeCode.武器, true, false }, new[] { refine.Parameters[1], refine.Parameters[2], refine.Parameters[3] });
                // The refine reply holds the new gain of 30 as unsaved, next to the kept 15.
                Assert.Equal("30", view.UnsavedGain.Single().GainValue);

                view.保存属性();
                ClientFixture.Until(() => !view.HasUnsaved);
                Assert.Equal((byte)EquipmentPartTypeCode.武器, client.LastSent(OperationEventCode.角色_装备_保存炼化属性).Parameters[1]);
                // After saving, the reply's kept gain is 30 and nothing is unsaved.
                Assert.Equal("30", view.RefineGain.Single().GainValue);
                Assert.Empty(view.UnsavedGain);
            },
            (OperationEventCode.角色_详情, SubEventCode.角色_详情, Detail()),
            (OperationEventCode.角色_装备_列表, SubEventCode.角色_装备_列表, GearList()),
            (OperationEventCode.角色_装备_列表, SubEventCode.角色_装备_炼化需求, RefineNeeds(15)),
            (OperationEventCode.角色_装备_炼化, SubEventCode.角色_装备_炼化需求, RefineNeeds(15, 30)),
            (OperationEventCode.角色_装备_保存炼化属性, SubEventCode.角色_装备_炼化需求, RefineNeeds(30)));
        }

        [Fact]
        public void Rename_StartsFromTheShownName_SendsTheTypedOneAndThePanelShowsIt()
        {
            var renamed = Detail();
            // The rename reply is a detail push with key 3, the name, changed to 乙.
            renamed[3] = "乙";
            WithEvents(() =>
            {
                var panel = OpenPanel();
                panel.角色改名();
                var view = 视图_角色_改名.Instance;
                Assert.True(view.View.IsVisible);
                // The rename view starts from the name the panel shows.
                Assert.Equal("甲", view.PlayerName);

                view.PlayerName = "乙";
                view.SubmitCommand.Execute();
                // Submitting closes the view before the reply arrives. The panel takes the new
                // name from the detail push.
                Assert.False(view.View.IsVisible);
                ClientFixture.Until(() => panel.PlayerName == "乙");
                Assert.Equal("乙", client.LastSent(OperationEventCode.玩家修改名字).Parameters[1]);
            },
            (OperationEventCode.角色_详情, SubEventCode.角色_详情, Detail()),
            (OperationEventCode.角色_装备_列表, SubEventCode.角色_装备_列表, GearList()),
            (OperationEventCode.玩家修改名字, SubEventCode.角色_详情, renamed));
        }

        [Fact]
        public void Titles_ListDetailWearAndTakeOff_NothingIsSentBeforeOneIsPicked()
        {
            // Fixed ids let the test compare the ids sent for wearing and taking off a title.
            var sword = new MongoDB.Bson.ObjectId("650000000000000000000021");
            var knight = new MongoDB.Bson.ObjectId("650000000000000000000022");
            WithEvents(() =>
            {
                EnterLevel();
                视图_角色.Instance.称谓();
                var view = 视图_称谓.Instance;
                ClientFixture.Until(() => view.ViewModelList.Count == 2);
                // The knight title comes in active, since key 3 is true.
                Assert.True(view.ViewModelList[1].Active);

                int worn = client.SentCount(OperationEventCode.C_角色_装备称谓_1113), off = client.SentCount(OperationEventCode.C_角色_卸下称谓_1114);
                view.UpCommand.Execute();
                view.DownCommand.Execute();
                view.ViewModelList[0].ClickCommand.Execute();
                ClientFixture.Until(() => view.Content == "攻击+10");
                Assert.Equal((worn, off), (client.SentCount(OperationEventCode.C_角色_装备称谓_1113), client.SentCount(OperationEventCode.C_角色_卸下称谓_1114)));

                view.UpCommand.Execute();
                // Wearing the sword title deactivates the knight title, so only one title is worn.
                ClientFixture.Until(() => view.ViewModelList[0].Active && view.IsTitleActive);
                Assert.False(view.ViewModelList[1].Active);
                view.DownCommand.Execute();
                ClientFixture.Until(() => !view.ViewModelList[0].Active && !view.IsTitleActive);
                Assert.Equal(sword, client.LastSent(OperationEventCode.C_角色_卸下称谓_1114).Parameters[1]);
            },
            (OperationEventCode.C_角色_称谓列表_1111, SubEventCode.C_角色_称谓列表_1111,
                P((1, new[] { P((1, sword), (2, "剑圣"), (3, false)), P((1, knight), (2, "侠客"), (3, true)) }))),
            (OperationEventCode.C_角色_称谓详情_1112, SubEventCode.C_角色_称谓详情_1112, P((1, sword), (2, "攻击+10"))),
            (OperationEventCode.C_角色_装备称谓_1113, SubEventCode.C_角色_装备称谓_1113, P((1, sword))),
            (OperationEventCode.C_角色_卸下称谓_1114, SubEventCode.C_角色_卸下称谓_1114, P((1, sword))));
        }

        [Fact]
        public void DivineSoul_ShowsItsLevel_AddsExpAndResets()
        {
            WithEvents(() =>
            {
                EnterLevel();
                var view = 视图_仙魂.Instance;
                view.View.Show();
                ClientFixture.Until(() => view.Level == 3);
                // The exp bar is 50 of 100, which gives 0.5.
                Assert.Equal(0.5f, view.ExpBar);
                Assert.Equal(("仙魂三重", 8), (view.Desc, view.HuangJinAmount));

                view.增加经验值();
                ClientFixture.Until(() => view.Level == 4);
                view.重置仙将();
                ClientFixture.Until(() => view.Level == 0);
                // The reset reply has 0 exp of 100, which gives an empty bar.
                Assert.Equal(0f, view.ExpBar);
            },
            (OperationEventCode.炼仙将_基础信息, SubEventCode.炼仙将_基础信息, P((1, 3), (2, 50L), (3, 100L), (4, "仙魂三重"), (5, 8))),
            (OperationEventCode.仙魂_增加经验, SubEventCode.炼仙将_基础信息, P((1, 4), (2, 10L), (3, 200L), (4, "仙魂四重"), (5, 7))),
            (OperationEventCode.仙魂_重置, SubEventCode.炼仙将_基础信息, P((1, 0), (2, 0L), (3, 100L), (4, ""), (5, 8))));
        }

        [Fact]
        public void Talents_ShowAPlan_RerollAndSaveItsSkills_ActivateIt()
        {
            // Key 2 holds rerolled spells only while unsaved, and key 6 is the active plan.
            Dictionary<byte, object> Talents(bool unsaved, byte active) => P((1, new object[] { new ByteItem { Id = Spell, V = 1 } }),
                (2, unsaved ? new object[] { new ByteItem { Id = Spell, V = 2 } } : new object[0]), (3, 5), (4, 2), (5, (byte)2), (6, active));
            WithEvents(() =>
            {
                EnterLevel();
                视图_角色.Instance.激活天赋3();
                视图_角色.Instance.点击技能洗练按钮();
                var view = 视图_角色洗练技能.Instance;
                Assert.True(view.View.IsVisible);
                view.切换方案2按钮.Execute();
                ClientFixture.Until(() => view.RandomSpells.Count == 1 && view.SolutionType == 视图_角色洗练技能.PlayerSpellSolutionType.方案2);
                Assert.Equal((byte)2, client.LastSent(OperationEventCode.角色天赋切换).Parameters[1]);
                // Activating 天赋3 on the panel first makes the switch send 天赋3.
                Assert.Equal((byte)TalentNumber.天赋3, client.LastSent(OperationEventCode.切换天赋).Parameters[1]);
                Assert.False(view.HasUnsaved);

                view.开始洗练();
                ClientFixture.Until(() => view.HasUnsaved && view.UnsavedRandomSpells.Count == 1);
                view.保存新技能();
                ClientFixture.Until(() => !view.HasUnsaved);
                Assert.NotNull(client.LastSent(OperationEventCode.角色天赋替换二));
                view.激活方案2按钮.Execute();
                // The activation reply names plan 2 as active under key 6.
                ClientFixture.Until(() => view.ActiveSolution == 视图_角色洗练技能.PlayerSpellSolutionType.方案2);
                Assert.Equal((byte)2, client.LastSent(OperationEventCode.角色天赋方案切换).Parameters[1]);
            },
            (OperationEventCode.角色天赋切换, SubEventCode.角色天赋获取, Talents(false, 1)),
            (OperationEventCode.角色天赋开始洗练二, SubEventCode.角色天赋获取, Talents(true, 1)),
            (OperationEventCode.角色天赋替换二, SubEventCode.角色天赋获取, Talents(false, 1)),
            (OperationEventCode.角色天赋方案切换, SubEventCode.角色天赋获取, Talents(false, 2)));
        }

        [Fact]
        public void OfficialRank_ShowsTheCurrentRankAndItsStipend_BrowsesUpToTheTopRank_Donates()
        {
            Dictionary<byte, object> Current(int donated) =>
                P((1, (byte)2), (2, "县令"), (3, 50), (4, donated), (5, "再充值50"), (6, 100), (7, 100), (8, (byte)3), (9, 5), (10, 6));
            WithEvents(() =>
            {
                EnterLevel();
                var view = 视图_官职系统.Instance;
                view.View.Show();
                ClientFixture.Until(() => view.ActiveVipName == "县令" && view.VipName == "县令");
                // The bars show 50 of 100 paid, which is 0.5, and 25 of 100 donated, which is
                // 0.25.
                Assert.Equal((0.5f, 0.25f), (view.PayBar, view.DonateBar));
                // The daily stipend of 300 comes from the any-info reply, not from the
                // current-rank push.
                Assert.Equal(300, view.SliverDayAmount);
                Assert.True(view.ActiveLevel);

                // Browsing stops at the top rank the server named (3).
                int asked = client.SentCount(OperationEventCode.VIP_ANY_INFO);
                view.NextCommand.Execute();
                view.NextCommand.Execute();
                // Both presses send a request, and the second still asks for rank 3, not 4.
                ClientFixture.Until(() => client.SentCount(OperationEventCode.VIP_ANY_INFO) == asked + 2);
                Assert.Equal((byte)3, client.LastSent(OperationEventCode.VIP_ANY_INFO).Parameters[1]);

                view.ReceiveSliverCommand.Execute();
                view.DonateCommand.Execute();
                // The donate reply raises the donation to 75 of 100, which gives 0.75.
                ClientFixture.Until(() => view.DonateBar == 0.75f);
                Assert.NotNull(client.LastSent(OperationEventCode.VIP_RECEIVE_SILVER));
            },
            (OperationEventCode.VIP_CURRENT_INFO, SubEventCode.VIP_CURRENT_INFO, Current(25)),
            (OperationEventCode.VIP_ANY_INFO, SubEventCode.VIP_ANY_INFO, P((1, (byte)2), (2, "县令"), (3, "充值100"), (4, "每日俸禄"), (5, 300), (6, 3))),
            (OperationEventCode.VIP_DONATE, SubEventCode.VIP_CURRENT_INFO, Current(75)));
        }

        [Fact]
        public void CharacterPanel_ShowsDetailAndGear_AndTakesOffA神兵()
        {
            var detail = Detail();
            WithEvents(() =>
            {
                EnterLevel();
                var view = 视图_角色.Instance;
                view.View.Show();
                ClientFixture.Until(() => view.PlayerName == "甲" && view.武器.Level == 30);
                Assert.Equal(12, view.Level);
                // Exp is 250 of 1000 and health is 30 of 120, so both show 0.25.
                Assert.Equal(0.25f, view.ExpProgress);
                Assert.Equal(0.25f, view.HpProgress);
                Assert.Equal("未装备称谓", view.PlayerTitle);
                Assert.Equal(40, view.Ap);
                Assert.Equal(new[] { "攻击" }, view.GainList.Select(g => g.Name));
                Assert.Equal("青锋剑", view.武器.Name);
                Assert.NotNull(client.LastSent(OperationEventCode.查询属性));

                // On the 神兵 tab the weapon slot holds 轩辕剑: its detail opens and the server is asked for its menu.
                view.切换神兵按钮.Execute();
                view.武器.ClickCommand.Execute();
                ClientFixture.Until(() => 视图_道具实例详情.Instance.MenuItems.Count == 1);
                // Opening the 神兵 weapon's detail sends the part and the equipment type. The reply
                // lists its single menu item, 卸下.
                var open = client.LastSent(OperationEventCode.卸载装备);
                Assert.Equal((byte)EquipmentPartTypeCode.武器, open.Parameters[1]);
                Assert.Equal((byte)EquipmentTypeCode.神兵, open.Parameters[2]);
                Assert.Equal("轩辕剑", 视图_道具实例详情.Instance.EquipmentName);

                // Clicking the only menu item sends the take-off for the weapon part.
                视图_道具实例详情.Instance.MenuItems[0].ClickCommand.Execute();
                ClientFixture.Until(() => client.LastSent(OperationEventCode.卸下装备) != null);
                Assert.Equal((byte)EquipmentPartTypeCode.武器, client.LastSent(OperationEventCode.卸下装备).Parameters[1]);

                // Back on the normal tab every slot shows its gear; on the 仙器 tab the necklace shows its 昆仑镜.
                view.切换普通装备按钮.Execute();
                Assert.Equal(GearNames, view.EquipmentList.Select(e => e.Name));
                view.切换仙器按钮.Execute();
                Assert.Equal(("昆仑镜", true), (view.项链.Name, view.项链.Ready));
            },
            (OperationEventCode.角色_详情, SubEventCode.角色_详情, detail),
            (OperationEventCode.角色_装备_列表, SubEventCode.角色_装备_列表, GearList()),
            (OperationEventCode.卸载装备, SubEventCode.道具_实例_详情_Response, P((1, "神兵"), (2, new[] { "卸下" }))));
        }
    }
}
