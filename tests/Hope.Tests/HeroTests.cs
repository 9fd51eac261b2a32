using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Hope.Common.Code;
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
