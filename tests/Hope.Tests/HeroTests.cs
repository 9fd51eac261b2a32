using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Xunit;

namespace Hope.Tests
{
    /// <summary>Hero jobs (jobs.md §2 E): the hero panel and its actions, recruiting.</summary>
    [Collection("client")]
    public class HeroTests : LevelJobTests
    {
        public HeroTests(ClientFixture client) : base(client) { }

        static readonly ObjectId GuanYu = new ObjectId("650000000000000000000011"), ZhangFei = new ObjectId("650000000000000000000012");

        static Dictionary<byte, object> Hero(ObjectId id, string name) => P((0, id), (1, (short)101), (2, name), (3, 10));

        /// <summary>The hero list (关羽, 张飞), the detail of 关羽 and no gear.</summary>
        static (OperationEventCode, SubEventCode, Dictionary<byte, object>)[] HeroReplies(params (OperationEventCode, SubEventCode, Dictionary<byte, object>)[] more) =>
            new[]
            {
                (OperationEventCode.武将_列表, SubEventCode.武将_列表, P((1, new[] { Hero(GuanYu, "关羽"), Hero(ZhangFei, "张飞") }))),
                (OperationEventCode.武将_详情, SubEventCode.武将_详情, P((0, GuanYu), (2, "关羽"), (3, 10), (6, 250L), (7, 1000L), (10, (byte)2),
                    (11, new CreatureAttribute { Ap = 30, Hp = 50, HpMax = 100, Mp = 1, MpMax = 4 }))),
                (OperationEventCode.武将_装备_列表, SubEventCode.武将_装备_列表, P((1, new Dictionary<byte, object>[0]))),
            }.Concat(more).ToArray();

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
                Assert.Equal(0.25f, view.ExpProgress);
                Assert.Equal(30, view.Ap);

                view.SetAnimalActive(true);
                ClientFixture.Until(() => view.ViewModelList[0].Active);
                Assert.Equal(true, LastEvent(OperationEventCode.武将_设置参战).Parameters[2]);
                view.SetAnimalFollow(true);
                ClientFixture.Until(() => view.IsFollow);

                view.武将升星();
                view.修炼_速度();
                view.删除武将();
                ClientFixture.Until(() => view.ViewModelList.Count == 1);
                Assert.Equal(GuanYu, LastEvent(OperationEventCode.武将_升星).Parameters[1]);
                Assert.Equal((byte)AnimalEntityCode.Sp, LastEvent(OperationEventCode.修炼).Parameters[2]);
                Assert.Equal(GuanYu, LastEvent(OperationEventCode.武将_删除).Parameters[1]);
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
            Meta(new AnimalObject { Id = 101, AnimalName = "关羽", Quality = AnimalQualityTypeCode.神将, Country = CountryTypeCode.蜀,
                PrefabModel = MetaTable<ModelObject>.ItemList.First(), Star0 = new List<ByteItem>() }, a => a.Id == 101);
            WithEvents(() =>
            {
                EnterLevel();
                var view = 视图_武将招募.Instance;
                view.View.Show();
                ClientFixture.Until(() => view.Price == 10);
                Assert.Equal(2, view.PropAmount);
                Assert.Equal(5, view.RemainCount);
                Assert.True(view.Free);
                Assert.False(view.HasCountry);

                view.选择阵营("蜀");
                Assert.Equal("蜀国阵营", view.RangeName);
                int sent = client.Game.Received.Count();
                view.TestAdd();
                view.TestAdd();
                ClientFixture.Until(() => 视图_获得武将提示.Instance.View.IsVisible);
                Assert.Equal("关羽", 视图_获得武将提示.Instance.AnimalName);
                Assert.False(视图_获得武将提示.Instance.HasNext);
                // The second press was refused while the first was pending: one recruit went out.
                var recruits = client.Game.Received.Skip(sent).Where(r => r.Parameters.TryGetValue((byte)ParameterCode.SubOperationCode, out var c)
                    && System.Convert.ToInt16(c) == (short)OperationEventCode.武将_招募_一次).ToList();
                Assert.Single(recruits);
                Assert.Equal((byte)CountryTypeCode.蜀, recruits[0].Parameters[1]);
                Assert.Equal(true, recruits[0].Parameters[2]);

                视图_获得武将提示.Instance.ClickCommand.Execute();
                Assert.False(视图_获得武将提示.Instance.View.IsVisible);
            },
            (OperationEventCode.武将_招募_基本信息, SubEventCode.武将_招募_基本信息, P((1, (byte)CountryTypeCode.中立), (3, 2), (5, 10), (7, 5), (8, true))),
            (OperationEventCode.武将_招募_一次, SubEventCode.提示_获得武将, P((1, (short)101), (2, true))),
            (OperationEventCode.武将_招募_一次, SubEventCode.武将_招募_一次, P()));
        }

        [Fact]
        public void RenameHero_StartsFromTheSelectedHeroAndSendsItsIdWithTheTypedName()
        {
            WithEvents(() =>
            {
                var view = OpenHeroes();
                view.武将改名();
                var rename = 视图_武将_改名.Instance;
                Assert.True(rename.View.IsVisible);
                Assert.Equal("关羽", rename.PlayerName);
                rename.PlayerName = "云长";
                rename.SubmitCommand.Execute();
                Assert.False(rename.View.IsVisible);
                ClientFixture.Until(() => LastEvent(OperationEventCode.Code_141_AnimalModifyName)?.Parameters[2] as string == "云长");
                Assert.Equal(GuanYu, LastEvent(OperationEventCode.Code_141_AnimalModifyName).Parameters[1]);
            }, HeroReplies());
        }
    }
}
