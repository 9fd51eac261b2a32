using System.Collections.Generic;
using System.Linq;
using Components.Battle.Scripts;
using Components.IPL.Scripts;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Stubs.GameServer;
using MongoDB.Bson;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    [Collection("client")]
    public class BattleTests
    {
        readonly ClientFixture client;

        public BattleTests(ClientFixture client) => this.client = client;

        static readonly BattleUnitId Hero = new BattleUnitId { Camp = BattleCamp.LeftCamp, Row = BattleRow.Front, Order = BattleUnitOrder.Order1 };
        static readonly BattleUnitId Enemy = new BattleUnitId { Camp = BattleCamp.RightCamp, Row = BattleRow.Front, Order = BattleUnitOrder.Order2 };

        internal static EventData Fight(FightEventCode code, Dictionary<byte, object> parameters = null)
        {
            var data = new EventData { Code = (byte)EventCode.战斗, Parameters = parameters ?? new Dictionary<byte, object>() };
            data.Parameters[(byte)ParameterCode.事件码] = (byte)code;
            return data;
        }

        static Dictionary<byte, object> Unit(BattleUnitId id, string name) => new Dictionary<byte, object> {
            { 1, id }, { 2, name }, { 3, 1 }, { 4, 100 }, { 5, 100 }, { 6, 50 }, { 7, 50 }, { 15, new Dictionary<byte, byte>() } };

        /// <summary>
        /// In the level; once the client reports its progress the server starts a battle of the hero against one enemy
        /// and asks for the hero's order.
        /// </summary>
        void EnterBattle(InputStageTypeCode stage = InputStageTypeCode.人物)
        {
            var start = new Reply { Events = { Fight(FightEventCode.战斗开始, new Dictionary<byte, object> {
                { (byte)ParameterCode.战斗阵营, (byte)BattleCamp.LeftCamp },
                { (byte)ParameterCode.战斗单位列表, new[] { Unit(Hero, "Hero"), Unit(Enemy, "山贼") } } }),
                Fight(FightEventCode.下阶段提示输入, new Dictionary<byte, object> { { 1, (byte)stage } }) } };
            var saved = client.Replies.Events.GetValueOrDefault((short)OperationEventCode.进度通知);
            client.Replies.Events[(short)OperationEventCode.进度通知] = start;
            try
            {
                var (account, token) = client.Account();
                client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
                TaptapManager.IsChinaVerify = true;
                视图_主页默认界面.Instance.EnterGame();
                ClientFixture.Until(() => Level3_IPL.Instance != null && Level3_IPL.Instance.Ready && BattleManager.IsBattleActive
                    && BattleManager.Instance.BattleItemViewModelList.Count == 2 && 战斗界面.Instance.inputStageTypeCode == stage);
            }
            finally
            {
                if (saved == null) client.Replies.Events.Remove((short)OperationEventCode.进度通知);
                else client.Replies.Events[(short)OperationEventCode.进度通知] = saved;
            }
        }

        [Fact]
        public void Battle_StartsWithUnitsOnTheirSeatsTakesAnAttackAndEnds()
        {
            var end = new Reply { Events = { Fight(FightEventCode.战斗结束) } };
            var saved = client.Replies.Events.GetValueOrDefault((short)OperationEventCode.战斗指令);
            client.Replies.Events[(short)OperationEventCode.战斗指令] = end;
            int Count(OperationCode op) => client.Game.Received.Count(r => r.OperationCode == (byte)op);
            int plays = Count(OperationCode.开始播放战斗录像);
            try
            {
                EnterBattle();
                // Asked for the hero's order, the battle panel's node shows the manual-order panel.
                var manual = 视图_战斗_手动指令.Instance.View;
                var auto = 视图_战斗_自动指令.Instance.GetComponent<Doozy.Engine.UI.UIView>();
                Assert.True(manual.IsVisible);
                var units = BattleManager.Instance.BattleItemViewModelList;
                Assert.Equal(new[] { "Hero", "山贼" }, units.Select(u => u.MmoName));
                Assert.Equal(BattleScreenCamp.友方, units[0].Seat.ScreenCamp);
                Assert.Equal((BattleScreenCamp.对方, BattleUnitOrder.Order2), (units[1].Seat.ScreenCamp, units[1].Seat.Order));
                ClientFixture.Until(() => Count(OperationCode.开始播放战斗录像) > plays);
                Assert.True(战斗界面.Instance.BattleStarted);

                int recovers = client.Game.Received.Count(r => r.OperationCode == (byte)OperationCode.Event
                    && System.Convert.ToInt16(r.Parameters[(byte)ParameterCode.SubOperationCode]) == (short)OperationEventCode.CialloRecover);
                // The player presses the manual-order panel's 物理攻击 button, then taps the enemy (the engine's raycast hits its collider).
                Order<BI_物理攻击>();
                Assert.Equal("物理攻击", 战斗界面.Instance.ActionName);
                ClientFixture.Until(() => units[0].Binder != null && units[1].Binder != null);
                // Mid-battle the server pushes a full snapshot of the same units (the enemy now at 80), then a replay,
                // then a speed change: the units are refreshed in place and the replay is refused.
                var again = new[] { Unit(Hero, "Hero"), Unit(Enemy, "山贼") };
                again[1][4] = 80;
                client.WithEvents(new Dictionary<OperationEventCode, Reply> { [OperationEventCode.战斗加速] = new Reply { Events = {
                    Fight(FightEventCode.全量战斗属性, new Dictionary<byte, object> { { 1, again } }),
                    client.Replies.SubEvent((short)SubEventCode.战斗_战斗录像, new Dictionary<byte, object> {
                        { 1, new object[] { new[] { Unit(Enemy, "录像") } } }, { 2, new object[] { new Dictionary<byte, object>[0] } } }),
                    client.Replies.SubEvent((short)SubEventCode.战斗加速, new Dictionary<byte, object> { { 1, (byte)2 } }) } } },
                    () => { 战斗界面.Instance.战斗加速(); ClientFixture.Until(() => 战斗界面.Instance.Speed == 2); });
                Assert.Equal(2, units.Count);
                Assert.Equal(new[] { ("Hero", 100), ("山贼", 80) }, units.Select(u => (u.MmoName, u.Hp)));
                Assert.Equal(ClientBattleType.实时战斗, BattleManager.BattleType);
                BattleManager.Instance.OnClickTarget(new[] { new RaycastHit { collider = units[1].Binder.GetComponent<Collider>() } });
                ClientFixture.Until(() => client.LastSent(OperationEventCode.战斗指令) != null && !BattleManager.IsBattleActive);
                var order = client.LastSent(OperationEventCode.战斗指令).Parameters;
                Assert.Equal((byte)BattleInstructionType.PhysicalAttack, System.Convert.ToByte(order[1]));
                Assert.Equal(Enemy, order[2]);
                Assert.Empty(units);
                Assert.False(战斗界面.Instance.BattleStarted);
                // The order moved the panel on to the auto panel; the battle's end leaves that too.
                Assert.False(manual.IsVisible || auto.IsVisible);
                ClientFixture.Until(() => client.Game.Received.Count(r => r.OperationCode == (byte)OperationCode.Event
                    && System.Convert.ToInt16(r.Parameters[(byte)ParameterCode.SubOperationCode]) == (short)OperationEventCode.CialloRecover) > recovers);
            }
            finally
            {
                if (saved == null) client.Replies.Events.Remove((short)OperationEventCode.战斗指令);
                else client.Replies.Events[(short)OperationEventCode.战斗指令] = saved;
            }
        }

        /// <summary>Presses the manual-order panel's button that holds the instruction T.</summary>
        static void Order<T>() where T : BattleInstruction =>
            视图_战斗_手动指令.Instance.GetComponentsInChildren<BattleInstructionSetter>().Single(s => s.BI is T).GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);

        [Fact]
        public void Battle_APropPickedFromThePropButtonsListIsUsedOnTheTappedUnit()
        {
            var pill = ObjectId.GenerateNewId();
            var saved = client.Replies.Operations.GetValueOrDefault((byte)OperationCode.PropList);
            var savedOrder = client.Replies.Events.GetValueOrDefault((short)OperationEventCode.战斗指令);
            // The server takes an order and asks for the hero's next one.
            client.Replies.Events[(short)OperationEventCode.战斗指令] = new Reply { Events = {
                Fight(FightEventCode.下阶段提示输入, new Dictionary<byte, object> { { 1, (byte)InputStageTypeCode.人物 } }) } };
            // The server lists the battle props: three 浑元丹 (item 2 of 29道具, an order of 9战斗指令).
            client.Replies.Operations[(byte)OperationCode.PropList] = new Reply { Parameters = { { 1, new[] { new Dictionary<byte, object> { { 0, pill }, { 1, (short)2 }, { 2, 3 } } } } } };
            try
            {
                EnterBattle();
                int orders = client.SentCount(OperationEventCode.战斗指令);
                Order<BI_道具>();
                var props = (BI_道具.道具视图)Peppermint.DataBinding.BindingManager.Instance.GetSource("道具视图");
                ClientFixture.Until(() => props.ViewModelList.Count == 1);
                Assert.Equal(("浑元丹", 3), (props.ViewModelList[0].Name, props.ViewModelList[0].Amount));
                props.ViewModelList[0].ClickCommand.Execute();
                Assert.Equal("浑元丹", 战斗界面.Instance.ActionName);

                var units = BattleManager.Instance.BattleItemViewModelList;
                ClientFixture.Until(() => units[0].Binder != null);
                BattleManager.Instance.OnClickTarget(new[] { new RaycastHit { collider = units[0].Binder.GetComponent<Collider>() } });
                ClientFixture.Until(() => client.SentCount(OperationEventCode.战斗指令) > orders);
                var order = client.LastSent(OperationEventCode.战斗指令).Parameters;
                Assert.Equal((byte)BattleInstructionType.使用道具, System.Convert.ToByte(order[1]));
                Assert.Equal((Hero, (short)2), (order[2], order[4]));

                // Asked again, the player presses 道具 and taps the hero without picking a prop: nothing is sent.
                ClientFixture.Until(() => 视图_战斗_手动指令.Instance.View.IsVisible);
                orders = client.SentCount(OperationEventCode.战斗指令);
                Order<BI_道具>();
                BattleManager.Instance.OnClickTarget(new[] { new RaycastHit { collider = units[0].Binder.GetComponent<Collider>() } });
                Assert.Equal("先选择道具", ClientFixture.LastBubble);
                EngineHost.RunUntil(() => false, 0.5f);
                Assert.Equal(orders, client.SentCount(OperationEventCode.战斗指令));
            }
            finally
            {
                if (saved == null) client.Replies.Operations.Remove((byte)OperationCode.PropList);
                else client.Replies.Operations[(byte)OperationCode.PropList] = saved;
                if (savedOrder == null) client.Replies.Events.Remove((short)OperationEventCode.战斗指令);
                else client.Replies.Events[(short)OperationEventCode.战斗指令] = savedOrder;
                BattleManager.Instance.BTEndBattle();
            }
        }

        [Fact]
        public void Battle_AskedForTheHerosOrder_ItsPanelShowsAndItsDefendButtonSendsTheOrder()
        {
            EnterBattle(InputStageTypeCode.武将);
            var panel = Doozy.Engine.UI.UIView.GetViews("战斗", "武将手动指令").Single();
            Assert.True(panel.IsVisible);
            Assert.False(视图_战斗_手动指令.Instance.View.IsVisible);
            int orders = client.SentCount(OperationEventCode.战斗指令);
            var defend = panel.GetComponentsInChildren<BattleInstructionSetter>().Single(s => s.BI is BI_防御);
            defend.GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
            ClientFixture.Until(() => client.SentCount(OperationEventCode.战斗指令) > orders);
            Assert.Equal((byte)BattleInstructionType.防御, System.Convert.ToByte(client.LastSent(OperationEventCode.战斗指令).Parameters[1]));
            Assert.Equal(BiOwner.武将, defend.BI.BiOwner);
        }

        [Fact]
        public void Battle_FleeingSendsTheFleeOrderAndLeavingAsksTheServerToEndIt()
        {
            EnterBattle();
            int orders = client.SentCount(OperationEventCode.战斗指令);
            Order<BI_逃跑>();
            ClientFixture.Until(() => client.SentCount(OperationEventCode.战斗指令) > orders);
            Assert.Equal((byte)BattleInstructionType.逃跑, System.Convert.ToByte(client.LastSent(OperationEventCode.战斗指令).Parameters[1]));
            战斗界面.Instance.EndBattle();
            ClientFixture.Until(() => client.Game.Received.Any(r => r.OperationCode == (byte)OperationCode.EndBattle));
        }

        [Fact]
        public void Battle_SpeedUpAsksTheServerAndTakesTheSpeedItPushes()
        {
            var speed = new Reply { Events = { client.Replies.SubEvent((short)SubEventCode.战斗加速, new Dictionary<byte, object> { { 1, (byte)2 } }) } };
            var saved = client.Replies.Events.GetValueOrDefault((short)OperationEventCode.战斗加速);
            client.Replies.Events[(short)OperationEventCode.战斗加速] = speed;
            try
            {
                EnterBattle();
                Assert.Equal(1, 战斗界面.Instance.Speed);
                战斗界面.Instance.战斗加速();
                ClientFixture.Until(() => 战斗界面.Instance.Speed == 2);
                Assert.Equal(2f, Time.timeScale);
                Assert.Equal((byte)1, System.Convert.ToByte(client.LastSent(OperationEventCode.战斗加速).Parameters[1]));
            }
            finally
            {
                if (saved == null) client.Replies.Events.Remove((short)OperationEventCode.战斗加速);
                else client.Replies.Events[(short)OperationEventCode.战斗加速] = saved;
                BattleManager.Instance.BTEndBattle();
            }
        }

        [Fact]
        public void Battle_AutoSendsTheSavedCharacterActionWhenInputIsAsked()
        {
            // The server asks for the character's input after the speed request.
            var input = new Reply { Events = { Fight(FightEventCode.下阶段提示输入, new Dictionary<byte, object> { { 1, (byte)InputStageTypeCode.人物 } }) } };
            var saved = client.Replies.Events.GetValueOrDefault((short)OperationEventCode.战斗加速);
            client.Replies.Events[(short)OperationEventCode.战斗加速] = input;
            int orders = client.Game.Received.Count(r => r.OperationCode == (byte)OperationCode.Event
                && System.Convert.ToInt16(r.Parameters[(byte)ParameterCode.SubOperationCode]) == (short)OperationEventCode.战斗指令);
            try
            {
                EnterBattle();
                视图_战斗_自动指令.Instance.EnableAuto();
                战斗界面.Instance.战斗加速();
                ClientFixture.Until(() => client.Game.Received.Count(r => r.OperationCode == (byte)OperationCode.Event
                    && System.Convert.ToInt16(r.Parameters[(byte)ParameterCode.SubOperationCode]) == (short)OperationEventCode.战斗指令) > orders);
                var order = client.LastSent(OperationEventCode.战斗指令).Parameters;
                var action = 视图_战斗_自动指令.Instance.CharacterAction;
                Assert.True(视图_战斗_自动指令.Instance.GetComponent<Doozy.Engine.UI.UIView>().IsVisible);
                Assert.Equal((byte)action.InstructionType, System.Convert.ToByte(order[1]));
                Assert.Equal(action.SkillId, System.Convert.ToByte(order[3]));
                // With no saved seat the target is the other camp's 八十步 row, order 三 (compared as the byte on the wire).
                Assert.Equal(new BattleUnitId { Camp = BattleCamp.RightCamp, Row = BattleRow.八十步, Order = BattleUnitOrder.三 }.ToByte(), ((BattleUnitId)order[2]).ToByte());
            }
            finally
            {
                if (saved == null) client.Replies.Events.Remove((short)OperationEventCode.战斗加速);
                else client.Replies.Events[(short)OperationEventCode.战斗加速] = saved;
                视图_战斗_自动指令.Instance.DisableAuto();
                BattleManager.Instance.BTEndBattle();
            }
        }

        [Fact]
        public void Replay_PlaysEachRoundsEventsOnItsUnitsThenEnds()
        {
            var enemy = (byte)BattleParameterCode.战斗编号;
            Dictionary<byte, object> Hit(int hp) => new Dictionary<byte, object> {
                { (byte)BattleParameterCode.行为类型, (byte)BattleClientBehaviorTypeCode.静态动作 }, { enemy, Enemy }, { (byte)BattleParameterCode.HP, hp },
                { (byte)BattleParameterCode.延迟, (byte)5 } };
            // In round 2, with the models loaded, the hero's melee hit carrying an attack effect on the enemy and the hero's group effect.
            var melee = new Dictionary<byte, object> { { (byte)BattleParameterCode.行为类型, (byte)BattleClientBehaviorTypeCode.近战攻击 }, { (byte)BattleParameterCode.战斗编号, Hero },
                { (byte)BattleParameterCode.目标战斗编号, Enemy }, { (byte)BattleParameterCode.被效果的战斗编号, new[] { Enemy } },
                { (byte)BattleParameterCode.效果代码, new[] { (byte)EffectTypeId.ExplosionStars } } };
            var group = new Dictionary<byte, object> { { (byte)BattleParameterCode.行为类型, (byte)BattleClientBehaviorTypeCode.群体特效 }, { (byte)BattleParameterCode.战斗编号, Hero },
                { (byte)BattleParameterCode.特效代码, (byte)EffectTypeCode.MeteorStrike } };
            var round1 = new[] { Unit(Hero, "Hero"), Unit(Enemy, "山贼") };
            var round2 = new[] { Unit(Hero, "Hero"), Unit(Enemy, "山贼") };
            round2[1][4] = 60;
            var replay = new Reply { Events = { client.Replies.SubEvent((short)SubEventCode.战斗_战斗录像, new Dictionary<byte, object> {
                { 1, new object[] { round1, round2 } },
                { 2, new object[] { new[] { Hit(60) }, new[] { melee, group, Hit(30) } } } }) } };
            var saved = client.Replies.Events.GetValueOrDefault((short)OperationEventCode.进度通知);
            client.Replies.Events[(short)OperationEventCode.进度通知] = replay;
            var seen = new List<(short Round, int Hp)>();
            try
            {
                var log = ClientFixture.Logged(() =>
                {
                    var (account, token) = client.Account();
                    client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
                    TaptapManager.IsChinaVerify = true;
                    视图_主页默认界面.Instance.EnterGame();
                    ClientFixture.Until(() => BattleManager.IsBattleActive);
                    ClientFixture.Until(() =>
                    {
                        var unit = BattleManager.Instance.BattleItemViewModelList.FirstOrDefault(u => u.MmoName == "山贼");
                        if (unit != null && !seen.Contains((战斗界面.Instance.Round, unit.Hp))) seen.Add((战斗界面.Instance.Round, unit.Hp));
                        return !BattleManager.IsBattleActive;
                    });
                });
                // Both spells were triggered (each logs its end) and nothing threw.
                Assert.Equal(2, log.Split("spell end").Length - 1);
                Assert.DoesNotContain("Exception", log);
                // Round 1 starts the enemy at 100 and its event takes it to 60; round 2 starts it at 60 and takes it to 30.
                Assert.Equal(new[] { ((short)1, 60), ((short)2, 30) }, seen.Where(s => s.Hp != 100 && (s.Round, s.Hp) != (2, 60)));
                Assert.Equal(2, 战斗界面.Instance.Round);
                Assert.Empty(BattleManager.Instance.BattleItemViewModelList);
            }
            finally
            {
                if (saved == null) client.Replies.Events.Remove((short)OperationEventCode.进度通知);
                else client.Replies.Events[(short)OperationEventCode.进度通知] = saved;
            }
        }
    }
}
