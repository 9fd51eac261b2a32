using System;
using System.Collections.Generic;
using System.Linq;
using Components.Player.Scripts;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Xunit;

namespace Hope.Tests
{
    /// <summary>Growth jobs: attribute points (jobs.md §2 D5), the gear library (E4), the codex and skill info (E8).</summary>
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
            ClientFixture.Until(() => editor.SavePointCommand != null);

            editor.HpViewModel.AddPoint.Execute();
            editor.HpViewModel.AddPoint.Execute();
            editor.ApViewModel.AddPoint.Execute();
            editor.HpViewModel.ReducePoint.Execute();
            Assert.Equal(98, editor.FreePoint);
            Assert.Equal(250, editor.HpViewModel.CurrentValue);
            Assert.Equal(70, editor.ApViewModel.CurrentValue);
            Assert.True(editor.HpViewModel.ShowReduceButton);
            Assert.False(editor.MpViewModel.ShowReduceButton);

            client.Game.Received.Clear();
            editor.SavePointCommand.Execute();
            ClientFixture.Until(() => client.Game.Received.Any(r => r.OperationCode == (byte)OperationCode.CommitPlayerAttribute));
            var sent = client.Game.Received.Last(r => r.OperationCode == (byte)OperationCode.CommitPlayerAttribute).Parameters;
            Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { 1, 2, 3, 4 }.Select(k => Convert.ToInt32(sent[(byte)k])));
            Assert.Equal("属性", player.Panel.CurrentPage.PageName);
            Assert.False(editor.gameObject.activeSelf);
        }

        [Fact]
        public void AllocatePoints_TakesNoPointBelowTheStartNorBeyondThePool()
        {
            EnterLevel();
            var editor = PlayerViewModel.Instance.PointEditor;
            editor.Setup(3, 350, 0, 200, 0, 60, 0, 20, 1);
            editor.HpViewModel.ReducePoint.Execute();
            Assert.Equal(3, editor.HpViewModel.CurrentPoint);
            editor.SpViewModel.AddPoint.Execute();
            editor.SpViewModel.AddPoint.Execute();
            Assert.Equal(1, editor.SpViewModel.CurrentPoint);
            Assert.Equal(0, editor.FreePoint);
            Assert.False(editor.HpViewModel.ShowAddButton);
        }
    
        static readonly ObjectId Hero = new ObjectId("650000000000000000000021");

        /// <summary>Meta rows (the shipped workbooks hold none): hero type 101, a level 30 weapon, a gain, a 神兵 ranging that gain to 10.</summary>
        static void GearMeta()
        {
            Meta(new AnimalObject { Id = 101, AnimalName = "关羽", Quality = AnimalQualityTypeCode.神将, Country = CountryTypeCode.蜀,
                PrefabModel = MetaTable<ModelObject>.ItemList.First(), Star0 = new List<ByteItem>() }, a => a.Id == 101);
            Meta(new EquipmentObject { Id = 9001, Name = "青锋剑", Level = 30, Part = EquipmentPartTypeCode.武器, Icon = "w30", Desc = "剑",
                PlayerBaseGain = { new IntItem { Id = 201, V = 50 } } }, e => e.Id == 9001);
            Meta(new GainObject { Id = 201, Name = "攻击", DisplayName = "攻击", ShowType = "数值" }, g => g.Id == 201);
            var gain = MetaTable<GainObject>.ItemList.First(g => g.Id == 201);
            Meta(new SBObject { PropTypeId = 9301, Name = "干将", Level = 1, Part = EquipmentPartTypeCode.武器, Icon = "gj",
                GainRanges = { new GainRange { Gain = gain, Min = 1, Max = 10 } } }, s => s.PropTypeId == 9301);
        }

        /// <summary>The hero 关羽 listed and detailed, wearing the level 30 weapon, and its library answer: the 神兵 9301 rolled 8 of 10, gem level 3.</summary>
        static (OperationEventCode, SubEventCode, Dictionary<byte, object>)[] GearReplies() => new[]
        {
            (OperationEventCode.武将_列表, SubEventCode.武将_列表, P((1, new[] { P((0, Hero), (1, (short)101), (2, "关羽"), (3, 10)) }))),
            (OperationEventCode.武将_详情, SubEventCode.武将_详情, P((0, Hero), (2, "关羽"), (3, 10), (6, 250L), (7, 1000L), (10, (byte)2),
                (11, new CreatureAttribute { Ap = 30, Hp = 50, HpMax = 100, Mp = 1, MpMax = 4 }))),
            (OperationEventCode.武将_装备_列表, SubEventCode.武将_装备_列表,
                P((1, new[] { P((1, (byte)EquipmentPartTypeCode.武器), (2, (byte)30), (3, (short)9301), (4, (short)0)) }))),
            (OperationEventCode.OPERATION_REQUEST_EQUIPMENT, SubEventCode.EVENT_RESPONSE_EQUIPMENT,
                P((1, (short)9301), (2, (short)0), (3, new object[] { new IntItem { Id = 201, V = 8 } }), (7, 3))),
        };

        /// <summary>From the hero panel's weapon slot to its upgrade view, whose current-gear button opens the gear library.</summary>
        视图_装备库 OpenLibrary()
        {
            EnterLevel();
            GearMeta();
            var heroes = 视图_武将.Instance;
            heroes.View.Show();
            ClientFixture.Until(() => heroes.武器.Level == 30);
            heroes.武器.ClickCommand.Execute();
            var upgrade = 视图_武将装备升级.Instance;
            upgrade.View.Show();
            ClientFixture.Until(() => upgrade.Name == "青锋剑");
            upgrade.ClickEquipmentMeta.Execute();
            var library = 视图_装备库.Instance;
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
                Assert.Equal((byte)EquipmentPartTypeCode.武器, client.LastSent(OperationEventCode.OPERATION_REQUEST_EQUIPMENT).Parameters[1]);
                Assert.Equal("干将", library.SBName);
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
                Assert.False(library.View.IsVisible);
            }, GearReplies());
        }
    
        [Fact]
        public void Codex_ListsTheCampsHeroes_ShowsAStarsGrowthAndSkills_ThenASkillsInfo()
        {
            EnterLevel();
            Meta(new SpellObject { Id = 243, Name = "青龙斩", Icon = "s243", Level1 = "一级", Level2 = "二级" }, sp => sp.Id == 243);
            Meta(new AnimalObject { Id = 121, AnimalName = "典韦", Quality = AnimalQualityTypeCode.Heroic, Country = CountryTypeCode.魏, Enable = true,
                HpInit = 90, GrowthMax = 12000, PrefabModel = MetaTable<ModelObject>.ItemList.First(), Star0 = new List<ByteItem>(),
                Star6 = new List<ByteItem> { new ByteItem { Id = 243, V = 2 } } }, a => a.Id == 121);
            var codex = 视图_武将图鉴.Instance;
            codex.View.Show();
            var hero = codex.ViewModelList.Single(v => v.Id == 121);
            Assert.DoesNotContain(codex.ViewModelList, v => v.Country != CountryTypeCode.魏);

            hero.ClickCommand.Execute();
            Assert.Equal("典韦", codex.AnimalName);
            Assert.Equal(90, codex.HpInit);
            Assert.Equal(8, codex.StarItemList.Count);
            Assert.Equal("1.2", codex.Growth);
            Assert.Empty(codex.SpellList);

            codex.StarItemList.Single(s => s.StarName == "神将").ClickCommand.Execute();
            Assert.Equal("1.3", codex.Growth);
            Assert.Equal(6, codex.Star);
            codex.SpellList.Single().ClickCommand.Execute();
            var info = 视图_武将技能介绍.Instance;
            ClientFixture.Until(() => info.View.IsVisible);
            Assert.Equal("青龙斩", info.SpellName);
            Assert.Equal(2, info.Level);
            Assert.Equal("二级", info.SpellDesc);
        }
    }
}
