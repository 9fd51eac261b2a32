using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Animancer;
using Components.IPL.Scripts;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Example;
using Peppermint.DataBinding;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    /// <summary>The developer tools that ship in the client, found in the host's test scene.</summary>
    [Collection("client")]
    public class DevToolTests
    {
        readonly ClientFixture client;

        public DevToolTests(ClientFixture client) => this.client = client;

        /// <summary>A fresh client started in the test scene, as `dotnet run --project example -- TestScene` starts it, its objects started.</summary>
        void DevScene()
        {
            client.Start(scene: Host.TestSceneName);
            // TestBind being present shows the scene has loaded. The frame after it runs the
            // objects' Start methods.
            ClientFixture.Until(() => GameObject.Find(nameof(TestBind)) != null);
            Frames();
        }

        /// <summary>The test scene's object holding T.</summary>
        static T Find<T>() where T : Component => GameObject.Find(typeof(T).Name).GetComponent<T>();

        static void Frames(int n = 1)
        {
            for (int i = 0; i < n; i++) EngineHost.RunFrame();
        }

        /// <summary>
        /// The length of the playing state is how these tests tell which clip plays, so it only
        /// works while the compared clips differ in length.
        /// </summary>
        static float Playing(Component model) => model.GetComponent<AnimancerComponent>().CurrentState.Length;

        /// <summary>
        /// Reads the model's private transition field by name, so renaming that field breaks every
        /// caller.
        /// </summary>
        static float LengthOf(Component model, string transition) =>
            ((ClipState.Transition)model.GetType().GetField(transition, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(model)).Length;

        [Fact]
        public void GameManager3_AndNetworkFactory3_AuthThenLevelIsReady_AndSimulatedBattleAtDoubleSpeed()
        {
            // The fixture and its Received list are shared across the collection, so only requests
            // after this count belong to this start.
            int before = client.Game.Received.Count;
            Assert.DoesNotContain("Exception", ClientFixture.Logged(() =>
            {
                DevScene();
                ClientFixture.Until(() => client.Game.Received.Skip(before).Any(IsLevelIsReady));
            }));
            var manager = Find<GameManager3>();
            var auth = client.Game.Received.Skip(before).First(r => r.OperationCode == (byte)OperationCode.Auth);
            Assert.Equal(Host.LocalSettings.AppVersion, auth.Parameters[1]);
            Assert.Equal((byte)OsType.Android, auth.Parameters[6]);
            Assert.True(GameManager3.SceneReady);
            Assert.NotEmpty(Hope.Common.Meta.MetaTable<Hope.Common.Meta.Model.CharacterObject>.ItemList);

            // Runs a simulated battle and checks the CreateRoom event it sends, which is the last
            // one received.
            manager.模拟战斗();
            ClientFixture.Until(() => client.Game.Received.Skip(before).Any(r => Sub(r) == (short)OperationEventCode.CreateRoom));
            Assert.Equal((short)100, client.Game.Received.Last(r => Sub(r) == (short)OperationEventCode.CreateRoom).Parameters[1]);
            // The battle runs at double speed and its end puts time back to normal, so start must
            // come before end.
            BattleStartMessage.Trigger();
            Assert.Equal(2f, Time.timeScale);
            BattleEndMessage.Trigger();
            Assert.Equal(1f, Time.timeScale);
        }

        /// <summary>
        /// Gives null for requests that aren't events, so they never equal a sub-code. Convert
        /// accepts whatever integer type the parameter was boxed as.
        /// </summary>
        static short? Sub(OperationRequest r) => r.OperationCode == (byte)OperationCode.Event ? Convert.ToInt16(r.Parameters[(byte)ParameterCode.SubOperationCode]) : null;

        static bool IsLevelIsReady(OperationRequest r) => Sub(r) == (short)OperationEventCode.LevelIsReady;

        [Fact]
        public void SpellDebugger_ListsTheSpellsAndAClickPlaysOneOnTheCharacter()
        {
            DevScene();
            var debugger = Find<SpellDebuggerViewModel>();
            Assert.Same(debugger, BindingManager.Instance.GetSource("SpellDebuggerViewModel"));
            // Every effect the battle plays by its name.
            Assert.Equal(Enum.GetNames(typeof(EffectTypeCode)), debugger.ViewModelList.Select(v => v.EffectName));

            debugger.ViewModelList[0].ClickCommand.Execute();
            ClientFixture.Until(() => debugger.Character.transform.childCount == 1);
            var spell = debugger.Character.transform.GetChild(0);
            Assert.NotNull(spell.GetComponent<BattleSpell>());
            Assert.Equal(new Vector3(0, 0, -2), spell.localPosition);
            // Captures the log while waiting for the spell to remove itself from the character.
            string log = ClientFixture.Logged(() => ClientFixture.Until(() => debugger.Character.transform.childCount == 0));
            Assert.Contains("执行完毕", log);

            // One step per effect wraps the index back to the first.
            foreach (var effect in debugger.Effects) debugger.NextEffect();
            Assert.Equal(0, debugger.EffectIndex);
            // Stepping back from the first effect stays on it.
            debugger.LastEffect();
            Assert.Equal(0, debugger.EffectIndex);
        }

        [Fact]
        public void IconLoader_LoadsTheArrowSpriteAndTheAvatarSet()
        {
            DevScene();
            var loader = Find<IconLoaderTest>();
            loader.StartLoadArrow();
            loader.StartLoadFireball();
            // Both loads finish asynchronously, so the test waits until both results are set.
            ClientFixture.Until(() => loader.Arrow.sprite != null && IconConverter.SpriteSet != null);
            Assert.Equal("t2", loader.Arrow.sprite.name);
            loader.ReleaseT1();
            loader.ReleaseT2();
            loader.UnloadUnusedAssets();
        }

        [Fact]
        public void DebugAnimation_ButtonsPlayTheModelsClips()
        {
            DevScene();
            var tool = Find<DebugAnimation>();
            Assert.Equal(LengthOf(tool.Model, "_Idle"), Playing(tool.Model));
            tool.攻击();
            Assert.Equal(LengthOf(tool.Model, "_Attack"), Playing(tool.Model));
            // Waits for the attack to settle back into idle before the next button, so each assert
            // sees only its own clip.
            ClientFixture.Until(() => Playing(tool.Model) == LengthOf(tool.Model, "_Idle"));
            tool.被攻击();
            Assert.Equal(LengthOf(tool.Model, "_Damage"), Playing(tool.Model));
            tool.跑步();
            Assert.True(tool.Model.IsWalking);
            tool.站立();
            Assert.False(tool.Model.IsWalking);
            tool.死亡();
            Assert.Equal(LengthOf(tool.Model, "_Die"), Playing(tool.Model));

            // A fresh TestUiBind pointed at the same model drives it through its own attack
            // button.
            var ui = Host.Object<TestUiBind>();
            ui.Model = tool.Model;
            ui.TestAttack();
            Assert.Equal(LengthOf(tool.Model, "_Attack"), Playing(tool.Model));
        }

        [Fact]
        public void ModelTest_CampAAttacksCampBThenCampBAttacksBack()
        {
            // Each step waits for the previous clip to finish: A attacks, B is hit, B strikes
            // back, A is hit, then both idle.
            DevScene();
            var test = Find<ModelTest>();
            test.PlaySequence();
            Assert.Equal(LengthOf(test.CampA, "_Attack"), Playing(test.CampA));
            ClientFixture.Until(() => Playing(test.CampB) == LengthOf(test.CampB, "_Attacked"));
            ClientFixture.Until(() => Playing(test.CampB) == LengthOf(test.CampB, "_Attack"));
            ClientFixture.Until(() => Playing(test.CampA) == LengthOf(test.CampA, "_Attacked"));
            ClientFixture.Until(() => Playing(test.CampA) == LengthOf(test.CampA, "_Idle") && Playing(test.CampB) == LengthOf(test.CampB, "_Idle"));
        }

        [Fact]
        public void TestBind_RegistersItselfWithItsNames()
        {
            Assert.DoesNotContain("Exception", ClientFixture.Logged(DevScene));
            var bind = Find<TestBind>();
            Assert.Same(bind, BindingManager.Instance.GetSource("TestBind"));
            Assert.Equal("aaa", bind.PlayerName);
            Assert.Equal("东方剑客", bind.ModelName);
        }

        [Fact]
        public void TestUiBind_PlacesTheTextOverTheTarget()
        {
            DevScene();
            var ui = Host.Object<TestUiBind>();
            // With no camera the screen point is used as the anchored position, as for an overlay
            // canvas.
            ui.uiCamera = null; // a Screen Space Overlay canvas
            ui.trans.position = new Vector3(0, 0, 10);
            ui.TestBind();
            Assert.Equal(new Vector2(Screen.width / 2f, Screen.height / 2f), ui.textRect.anchoredPosition);
        }

        [Fact]
        public void SmallTools_FightTestMoveToPositionAndDebuger()
        {
            // Declared outside the logged block so the assertions after it can use what the block
            // created.
            movetoposition follower = null;
            debuger debug = null;
            Assert.DoesNotContain("Exception", ClientFixture.Logged(() =>
            {
                DevScene();
                Assert.NotNull(Find<fighttest>());
                follower = Host.Object<movetoposition>();
                follower.target = new GameObject("target");
                follower.target.transform.position = new Vector3(1, 2, 3);
                Host.Object<myoperation>();
                Host.Object<RectGuidanceController>();
                debug = Host.Object<debuger>();
                // Two frames give the follower's update time to reach the target.
                Frames(2);
            }));
            Assert.Equal(new Vector3(1, 2, 3), follower.transform.position);
            debug.OnClickButton1();
            debug.OnClickButton2();
        }

        [Fact]
        public void RestartBattleView_AutoBattleAsksForANewRoomWhenABattleEnds()
        {
            client.EnterLevel();
            var view = 重开_战斗界面.Instance;
            Assert.True(view.AutoBattle);
            // The stage event carries round 3 under key 1 as a short, and the view shows it.
            BattleRoundStageEvent.Trigger(new System.Collections.Generic.Dictionary<byte, object> { { 1, (short)3 }, { 2, Hope.Common.Model.RoundStageTypeCode.开始 }, { 3, (byte)5 } });
            Assert.Equal(3, view.Round);

            int Rooms() => client.Game.Received.Count(r => Sub(r) == (short)OperationEventCode.CreateRoom);
            int before = Rooms();
            BattleEndMessage.Trigger();
            // A battle's end resets the round counter to 1 before the next room is asked for.
            Assert.Equal(1, view.Round);
            ClientFixture.Until(() => Rooms() == before + 1);
            Assert.Equal((short)100, client.Game.Received.Last(r => Sub(r) == (short)OperationEventCode.CreateRoom).Parameters[1]);

            // With auto battle off, the frame after a battle's end asks for no new room.
            view.ToggleAutoBattle();
            BattleEndMessage.Trigger();
            EngineHost.RunFrame();
            Assert.Equal(before + 1, Rooms());
        }

        [Fact]
        public void LoginTestButton_FiveTapsOnEachOfFourInOrderTurnsOnTestMode()
        {
            client.Boot();
            var login = 视图_用户登录.Instance;
            // A null line marks a run whose message is not checked. Each later run of five taps on
            // the next button shows the next line.
            foreach (var (button, line) in new[] { ("2", (string)null), ("1", "春眠不觉晓"), ("3", "春眠不觉晓"), ("2", "处处闻啼鸟"), ("3", "夜来风雨声"), ("4", "花落知多少") })
            {
                for (int i = 0; i < 5; i++) login.点击测试按钮(button);
                if (line != null) Assert.Equal(line, TopMessageViewModel.Instance.Message);
            }
            Assert.True(login.TestMode);
        }
    }
}
