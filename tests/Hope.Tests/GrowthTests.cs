using System;
using System.Collections.Generic;
using System.Linq;
using Components.Player.Scripts;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Xunit;

namespace Hope.Tests
{
    /// <summary>Growth jobs: attribute points, the gear library, the codex and skill info.</summary>
    [Collection("client")]
    public class GrowthTests : LevelJobTests
    {
        public GrowthTests(ClientFixture client) : base(client) { }

        [Fact]
        public void AllocatePoints_MovesFreePointsAndCommitsTheTotalsThenReturnsToTheAttributes()
        {
            EnterLevel();
            var player = PlayerViewModel.Instance;
            player.AttributeDataContext.AllocateFreePointCommand.Execute();
            Assert.Equal("加点", player.Panel.CurrentPage.PageName);
            var editor = player.PointEditor;
            Assert.True(editor.gameObject.activeSelf);
            // The save command is set only after the editor has its data, so the test waits for
            // it.
            ClientFixture.Until(() => editor.SavePointCommand != null);

            editor.HpViewModel.AddPoint.Execute();
            editor.HpViewModel.AddPoint.Execute();
            editor.ApViewModel.AddPoint.Execute();
            editor.HpViewModel.ReducePoint.Execute();
            // Two points were spent (one on Hp, one on Ap) and one was given back, leaving 98 in
            // the pool.
            Assert.Equal(98, editor.FreePoint);
            Assert.Equal(250, editor.HpViewModel.CurrentValue);
            Assert.Equal(70, editor.ApViewModel.CurrentValue);
            // Reduce shows only for a stat that has gained points in this session.
            Assert.True(editor.HpViewModel.ShowReduceButton);
            Assert.False(editor.MpViewModel.ShowReduceButton);

            // Cleared so the commit found below is the one this save sent.
            client.Game.Received.Clear();
            editor.SavePointCommand.Execute();
            ClientFixture.Until(() => client.Game.Received.Any(r => r.OperationCode == (byte)OperationCode.CommitPlayerAttribute));
            var sent = client.Game.Received.Last(r => r.OperationCode == (byte)OperationCode.CommitPlayerAttribute).Parameters;
            // Keys 1 to 4 carry the points added per stat. Only the two stats that gained a point
            // are non-zero.
            Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { 1, 2, 3, 4 }.Select(k => Convert.ToInt32(sent[(byte)k])));
            Assert.Equal("属性", player.Panel.CurrentPage.PageName);
            Assert.False(editor.gameObject.activeSelf);
        }

        [Fact]
        public void AllocatePoints_TakesNoPointBelowTheStartNorBeyondThePool()
        {
            EnterLevel();
            var editor = PlayerViewModel.Instance.PointEditor;
            // Hp starts at 3 points and the pool holds 1, so the reduce below is refused and only
            // one add succeeds.
            editor.Setup(3, 350, 0, 200, 0, 60, 0, 20, 1);
            editor.HpViewModel.ReducePoint.Execute();
            Assert.Equal(3, editor.HpViewModel.CurrentPoint);
            editor.SpViewModel.AddPoint.Execute();
            editor.SpViewModel.AddPoint.Execute();
            Assert.Equal(1, editor.SpViewModel.CurrentPoint);
            Assert.Equal(0, editor.FreePoint);
            // An empty pool hides every add button.
            Assert.False(editor.HpViewModel.ShowAddButton);
        }
    
        /// <summary>
        /// The list and detail replies both use this id, so the detail matches the listed hero.
        /// </summary>
        static readonly ObjectId Hero = new ObjectId("650000000000000000000021");

        /// <summary>The hero 关羽 listed and detailed, wearing the level 30 weapon, and its library answer: the level 1 轩辕剑 rolled 8 of its 10, gem level 3.</summary>
        static (OperationEventCode, SubEventCode, Dictionary<byte, object>)[] GearReplies() => new[]
        {
            (OperationEventCode.武将_列表, SubEventCode.武将_列表, P((1, new[] { P((0, Hero), (1, (short)101), (2, "关羽"), (3, 10)) }))),
            (OperationEventCode.武将_详情, SubEventCode.武将_详情, P((0, Hero), (2, "关羽"), (3, 10), (6, 250L), (7, 1000L), (10, (byte)2),
                (11, new CreatureAttribute { Ap = 30, Hp = 50, HpMax = 100, Mp = 1, MpMax = 4 }))),
            (OperationEventCode.武将_装备_列表, SubEventCode.武将_装备_列表,
                P((1, new[] { P((1, (byte)EquipmentPartTypeCode.武器), (2, (byte)30), (3, Sword), (4, (short)0)) }))),
            (OperationEventCode.OPERATION_REQUEST_EQUIPMENT, SubEventCode.EVENT_RESPONSE_EQUIPMENT,
                P((1, Sword), (2, (short)0), (3, new object[] { new IntItem { Id = Attack, V = 8 } }), (7, 3))),
        };

        /// <summary>From the hero panel's weapon slot to its upgrade view, whose current-gear button opens the gear library.</summary>
        视图_装备库 OpenLibrary()
        {
            EnterLevel();
            var heroes = 视图_武将.Instance;
            heroes.View.Show();
            // The weapon's level arrives with the gear list reply, so it marks that the hero's
            // gear has loaded.
            ClientFixture.Until(() => heroes.武器.Level == 30);
            heroes.武器.ClickCommand.Execute();
            var upgrade = 视图_武将装备升级.Instance;
            upgrade.View.Show();
            ClientFixture.Until(() => upgrade.Name == "青锋剑");
            upgrade.ClickEquipmentMeta.Execute();
            var library = 视图_装备库.Instance;
            // HasSB is set once the library's answer arrives.
            ClientFixture.Until(() => library.HasSB);
            return library;
        }

        [Fact]
        public void GearLibrary_ShowsTheHerosWeaponAndItsDivineWeapon_GemsAndUnloadGoToTheHerosPart()
        {
            WithEvents(() =>
            {
                var library = OpenLibrary();
                Assert.Equal("青锋剑", library.ZBName);
                // The library asks for the part whose slot opened it.
                Assert.Equal((byte)EquipmentPartTypeCode.武器, client.LastSent(OperationEventCode.OPERATION_REQUEST_EQUIPMENT).Parameters[1]);
                Assert.Equal("轩辕剑", library.SBName);
                Assert.Equal("一级神兵", library.SBLevel);
                Assert.Equal(3, library.GemstoneLevel);
                Assert.True(library.SBGain.Single().Perfect);
                Assert.False(library.HasXQ);

                library.点击宝石();
                ClientFixture.Until(() => client.LastSent(OperationEventCode.OPERATION_REQUEST_ANIMALGEMSTONE) != null);
                Assert.Equal((byte)EquipmentPartTypeCode.武器, client.LastSent(OperationEventCode.OPERATION_REQUEST_ANIMALGEMSTONE).Parameters[1]);
                library.SBDownCommand.Execute();
                ClientFixture.Until(() => client.LastSent(OperationEventCode.OPERATION_REQUEST_UNLOADANIMALSB) != null);
                Assert.Equal((byte)EquipmentPartTypeCode.武器, client.LastSent(OperationEventCode.OPERATION_REQUEST_UNLOADANIMALSB).Parameters[1]);
                // Unloading also closes the library.
                Assert.False(library.View.IsVisible);
            }, GearReplies());
        }
    
        [Fact]
        public void Codex_ListsTheCampsHeroes_ShowsAStarsGrowthAndSkills_ThenASkillsInfo()
        {
            EnterLevel();
            var codex = 视图_武将图鉴.Instance;
            codex.View.Show();
            var hero = codex.ViewModelList.Single(v => v.Id == 121);
            // The codex opens on one camp's tab and lists none of the others.
            Assert.DoesNotContain(codex.ViewModelList, v => v.Country != CountryTypeCode.魏);

            hero.ClickCommand.Execute();
            Assert.Equal("典韦", codex.AnimalName);
            Assert.Equal(90, codex.HpInit);
            Assert.Equal(8, codex.StarItemList.Count);
            Assert.Equal("1.2", codex.Growth);
            Assert.Equal((Spell, 1), (codex.SpellList.Single().Id, codex.SpellList[0].Level));

            // Choosing the 神将 star raises the growth and the star.
            codex.StarItemList.Single(s => s.StarName == "神将").ClickCommand.Execute();
            Assert.Equal("1.3", codex.Growth);
            Assert.Equal(6, codex.Star);
            codex.SpellList.Single().ClickCommand.Execute();
            var info = 视图_武将技能介绍.Instance;
            ClientFixture.Until(() => info.View.IsVisible);
            Assert.Equal("开山斩", info.SpellName);
            Assert.Equal(2, info.Level);
            Assert.Equal("对敌方一个目标连续造成三次110%物理伤害", info.SpellDesc);

            // 30武将 has no enabled 吴 general: the tab opens empty and selects nothing.
            codex.ClickPageTab("吴");
            Assert.Equal(CountryTypeCode.吴, codex.PageTab);
            Assert.Empty(codex.ViewModelList);
        }
    }
}
