/*
 * Plays the client through entering the starter map and acting in it. Each test logs in through
 * the shared ClientFixture and waits until the level, map and hero are ready. It then drives taps
 * and checks both the views and the raw requests the fixture's game server received. The fixture
 * and its reply tables are shared across the "client" collection. So tests change a reply only
 * inside WithEvent or a try/finally that puts the old reply back, and they count requests before
 * entering so each check covers only what that test caused. Sub and Unit build the pushed
 * sub-events and the map units those replies carry.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Stubs.GameServer;
using MongoDB.Bson;
using Assets.Other.Components.Map.Scripts;
using Components.IPL.Scripts;
using Components.Mmo.Scripts;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    /// <summary>
    /// xUnit gives every class of this collection the same fixture instance and does not run them
    /// in parallel, so state left behind by one test is seen by the next.
    /// </summary>
    [Collection("client")]
    public class WorldTests
    {
        readonly ClientFixture client;

        public WorldTests(ClientFixture client) => this.client = client;

        /// <summary>Logged in behind the anti-addiction check, entered the game, map loaded and hero placed.</summary>
        void EnterLevel()
        {
            // A fresh account and token from the fixture. Boot gets a setup action that stores
            // them in PlayerPrefs under UserId and Token.
            var (account, token) = client.Account();
            client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
            // Marks the player as verified, so entering is not stopped at the anti-addiction step.
            TaptapManager.IsChinaVerify = true;
            视图_主页默认界面.Instance.EnterGame();
            // Each part is awaited because the level, map meta, hero binder and client-ready flag
            // come up at different times after EnterGame.
            ClientFixture.Until(() => Level3_IPL.Instance != null && Level3_IPL.Instance.Ready && MapManager.Meta != null
                && HeroManager.Instance.ViewModel?.MyBinder != null && HeroManager.ClientReady);
        }

        [Fact]
        public void LoadMap_PlacesTheHeroAndAnswersMapReady()
        {
            // Counts are taken before entering because the fixture's sent log keeps earlier tests'
            // requests.
            int ready = client.SentCount(OperationEventCode.MapReady), relog = client.SentCount(OperationEventCode.System_ClientReLogin);
            EnterLevel();
            // Waits for the progress report and the end of the loading screen, after which
            // MapReady has been sent.
            ClientFixture.Until(() => client.SentCount(OperationEventCode.进度通知) > 0 && !LevelLoadingScreen.Instance.isLoading);
            // Exactly one MapReady per entry, and no relogin request.
            Assert.Equal(ready + 1, client.SentCount(OperationEventCode.MapReady));
            Assert.Equal(relog, client.SentCount(OperationEventCode.System_ClientReLogin));
            Assert.Equal("新手村", 视图_小地图HUD.Instance.MapName);
            var hero = HeroManager.Instance.ViewModel;
            Assert.Equal("Hero", hero.MmoName);
            // The hero is placed at the map's start point, with the server's X and Y on the
            // world's x and z axes.
            Assert.Equal(new Vector3(25, 0, 25), hero.MyBinder.transform.position);
            Assert.True(HeroManager.HasMoveControl);
        }

        [Fact]
        public void Walk_TappingTheMinimapSendsTheMoveRequestAndThePositionIsReported()
        {
            // Counts raw requests by their top-level operation code, unlike SentCount, which the
            // other tests use for event operations.
            int Count(OperationCode op) => client.Game.Received.Count(r => r.OperationCode == (byte)op);
            int reports = Count(OperationCode.周期性通告位移), moves = Count(OperationCode.移动请求);
            EnterLevel();
            ClientFixture.Until(() => Count(OperationCode.周期性通告位移) > reports);
            // Parameter 1 of the periodic position report is a Vector whose X and Y match the
            // hero's x and z.
            var report = (Vector)client.Game.Received.Last(r => r.OperationCode == (byte)OperationCode.周期性通告位移).Parameters[1];
            Assert.Equal((25f, 25f), (report.X, report.Y));

            视图_小地图.Instance.View.Show();
            ClientFixture.Until(() => 视图_小地图.Instance.MapName == "新手村");
            视图_小地图.Instance.MiniMapRect.GetComponent<MiniMapDriver>().OnPointerClick(null);
            // The click lands in the rect's middle: the middle of the 51.2 x 51.2 map.
            ClientFixture.Until(() => Count(OperationCode.移动请求) > moves);
            var move = (Vector)client.Game.Received.Last(r => r.OperationCode == (byte)OperationCode.移动请求).Parameters[1];
            // Half of 51.2 on each axis, so the move target is (25.6, 25.6).
            Assert.Equal((25.6f, 25.6f), (move.X, move.Y));
            // The minimap shows the target without its fraction: 25.6 appears as 25.
            Assert.Equal((25, 25), (视图_小地图.Instance.TargetX, 视图_小地图.Instance.TargetY));
            // Once the path stops, the hero must stand within 0.2 of the target.
            ClientFixture.Until(() => HeroManager.Instance.ViewModel.MyBinder.MmoPath.isStopped);
            Assert.True(Vector3.Distance(new Vector3(25.6f, 0, 25.6f), HeroManager.Instance.ViewModel.MyBinder.transform.position) < 0.2f);
            // Every view that follows the hero's steps hears them, the NPC shops among them: the HUD shows where the hero is.
            Assert.Equal((25, 25), (视图_小地图HUD.Instance.CurrentX, 视图_小地图HUD.Instance.CurrentY));
        }

        [Fact]
        public void Minimap_ShowsTheMapsNpcsAndTeleportersAndAsksForItsMonsters()
        {
            int asked = client.SentCount(OperationEventCode.申请地图上静态怪物);
            EnterLevel();
            // Entering the level alone sends the request for the map's static monsters.
            Assert.True(client.SentCount(OperationEventCode.申请地图上静态怪物) > asked);
            视图_小地图.Instance.View.Show();
            ClientFixture.Until(() => 视图_小地图.Instance.MapName == "新手村");
            var rect = 视图_小地图.Instance.MiniMapRect;
            // The shipped NPCs of 新手村 but 路人, who is not shown on the minimap, and its shipped teleporter to 主城.
            Assert.Equal(new[] { "村长", "药店掌柜", "杂货商" }, rect.GetComponentsInChildren<MiniMapNpcItem>().Where(i => i.gameObject.activeSelf).Select(i => i._text.text));
            // Teleporter labels are the active Text objects placed directly under the minimap
            // rect, which keeps the NPC item texts out.
            Assert.Equal(new[] { "至主城" }, rect.GetComponentsInChildren<UnityEngine.UI.Text>()
                .Where(t => t.gameObject.activeSelf && t.transform.parent == rect.transform).Select(t => t.text));
        }

        [Fact]
        public void Teleporter_TheHeroWalkingOntoTheMapsTeleporterAsksTheServerToTeleport()
        {
            EnterLevel();
            // Single fails the test unless 新手村 has exactly one teleporter, and the next line
            // checks that its target is a real map.
            var teleporter = MetaTable<TeleporterObject>.ItemList.Single(t => t.From == "新手村");
            Assert.Contains(MetaTable<MapObject>.ItemList, m => m.Name == teleporter.Target);
            // Waits until the map has spawned the teleporter object for that row before the hero
            // walks onto it.
            ClientFixture.Until(() => MapManager.Instance.TeleportContainer.GetComponentInChildren<MmoTeleporter>()?.TeleportId == teleporter.Id);
            // Only requests received after this index are searched, so an earlier scene request
            // cannot satisfy the wait.
            int before = client.Game.Received.Count;
            // The player taps the ground on the teleporter; the hero walks there and its footer enters the trigger.
            HeroManager.Instance.OnPointerClickGround(VectorConverter.VectorToVector2(teleporter.TeleportPosition), new List<GameObject>());
            OperationRequest sent = null;
            ClientFixture.Until(() => (sent = client.Game.Received.Skip(before).FirstOrDefault(r => r.OperationCode == (byte)OperationCode.Team_SceneProcess)) != null);
            // Convert.ToInt32 compares the id whatever integer type the parameter was boxed as.
            Assert.Equal(teleporter.Id, System.Convert.ToInt32(sent.Parameters[1]));
            // The request fires when the hero reaches the trigger, so the hero stands within 1.5
            // of the teleport position.
            Assert.True(Vector3.Distance(HeroManager.Instance.ViewModel.MyBinder.transform.position, VectorConverter.VectorToVector2(teleporter.TeleportPosition)) < 1.5f);
        }

        /// <summary>Runs the test with the game server answering the event operation as given, then restores its reply.</summary>
        void WithEvent(OperationEventCode code, Reply reply, System.Action test)
        {
            // If no reply was set, saved stays null and the code is removed again afterwards
            // instead of being left overridden. Nested calls restore in reverse order.
            client.Replies.Events.TryGetValue((short)code, out var saved);
            client.Replies.Events[(short)code] = reply;
            try { test(); }
            finally { if (saved == null) client.Replies.Events.Remove((short)code); else client.Replies.Events[(short)code] = saved; }
        }

        /// <summary>
        /// Keys the parameters by position from 1, so Sub(code, a, b) carries {1: a, 2: b}.
        /// </summary>
        EventData Sub(SubEventCode code, params object[] parameters) =>
            client.Replies.SubEvent((short)code, parameters.Select((p, i) => (Key: (byte)(i + 1), p)).ToDictionary(p => p.Key, p => p.p));

        /// <summary>
        /// The id is parsed from 24 hex digits, and Title is set empty.
        /// </summary>
        static MmoClientItem Unit(string id, MmoTypeCode type, string name, short model = 1) =>
            new MmoClientItem { Id = new ObjectId(id), MmoType = type, ModelTypeId = model, Name = name, Title = "" };

        [Fact]
        public void MapUnits_OthersAppearMoveAndLeave()
        {
            // Two units with models 1 and 2, so each must load its own model prefab.
            var player = Unit("660000000000000000000001", MmoTypeCode.玩家, "甲");
            var npc = Unit("660000000000000000000002", MmoTypeCode.Npc, "村长", 2);
            // Once the client reports its progress, two units of two 12模型 models come into view; the move request brings one's move and words, and the other's leave.
            var arrive = new Reply { Events = {
                Sub(SubEventCode.MmoInstanceAdd, player, new List<object>(), (byte)1, new Vector(20, 20)),
                Sub(SubEventCode.MmoInstanceAdd, npc, new List<object>(), (byte)1, new Vector(30, 30)) } };
            // The reply to the move request: the player unit walks to (22, 20), speaks, and the
            // NPC leaves view.
            var move = new Reply { Events = {
                Sub(SubEventCode.MmoMove, player.Id, new Vector(22, 20)),
                Sub(SubEventCode.MmoSay, player.Id, "你好"),
                Sub(SubEventCode.MmoInstanceRemove, npc.Id) } };
            WithEvent(OperationEventCode.进度通知, arrive, () =>
            {
                // Move requests are answered from the operation table, keyed by the top-level
                // code, so the earlier reply is saved and put back in the finally block.
                var savedMove = client.Replies.Operations.GetValueOrDefault((byte)OperationCode.移动请求);
                client.Replies.Operations[(byte)OperationCode.移动请求] = move;
                try
                {
                    // Captures what is logged while entering, so the missing-model message can be
                    // checked below.
                    var log = ClientFixture.Logged(() =>
                    {
                        EnterLevel();
                        var all = MmoManager.Instance.MmoViewModelList;
                        // Three units: the hero and the two pushed ones, each waited on until its
                        // model has loaded.
                        ClientFixture.Until(() => all.Count == 3 && all.All(u => u.MyBinder?.ModelBox.Model != null));
                    });
                    var units = MmoManager.Instance.MmoViewModelList;
                    // Each wears the model prefab its row names (角色/精灵男, 角色/精灵女), none the default.
                    Assert.Equal(new[] { "精灵男", "精灵女" }, new[] { player.Id, npc.Id }.Select(id => units.First(u => u.Id == id).MyBinder.ModelBox.Model.name));
                    Assert.DoesNotContain("模型不存在", log);
                    var other = units.First(u => u.Id == player.Id);
                    Assert.Equal("甲", other.MmoName);
                    // The pushed Vector (20, 20) places the unit at x 20, z 20.
                    ClientFixture.Until(() => other.MyBinder.transform.position == new Vector3(20, 0, 20));
                    // Taken before the removal. Unity's == makes a destroyed object compare equal
                    // to null, which is how the wait below sees the NPC gone.
                    var npcBinder = units.First(u => u.Id == npc.Id).MyBinder;
                    ClientFixture.Until(() => other.MyBinder.ModelBox.Model?._Animancer.CurrentState != null);
                    var animancer = other.MyBinder.ModelBox.Model._Animancer;
                    // The idle state is kept to see the walk leave it and return to it.
                    var idle = animancer.CurrentState;

                    视图_小地图.Instance.View.Show();
                    ClientFixture.Until(() => 视图_小地图.Instance.MapName == "新手村");
                    // The minimap tap sends the move request whose reply carries the move, the
                    // words and the removal.
                    视图_小地图.Instance.MiniMapRect.GetComponent<MiniMapDriver>().OnPointerClick(null);
                    ClientFixture.Until(() => units.Count == 2 && npcBinder == null);
                    Assert.Equal(new Vector3(22, 0, 20), other.Destination);
                    // It walks there, then stands idle again; its words show in its bubble, which fades away while the unit stays.
                    var bubble = other.MyBinder.MessageText.transform.parent.gameObject;
                    Assert.Equal(("你好", true), (other.MyBinder.MessageText.text, bubble.activeSelf));
                    ClientFixture.Until(() => animancer.CurrentState != idle);
                    ClientFixture.Until(() => Vector3.Distance(other.MyBinder.transform.position, new Vector3(22, 0, 20)) < 0.2f && animancer.CurrentState == idle);
                    ClientFixture.Until(() => !bubble.activeSelf);
                    Assert.True(other.MyBinder.gameObject.activeInHierarchy);
                }
                finally
                {
                    if (savedMove == null) client.Replies.Operations.Remove((byte)OperationCode.移动请求);
                    else client.Replies.Operations[(byte)OperationCode.移动请求] = savedMove;
                }
            });
        }

        [Fact]
        public void Npc_TappedAmongOthersIsPickedWalkedToAndItsMenuItemSent()
        {
            var player = Unit("660000000000000000000001", MmoTypeCode.玩家, "甲");
            var npc = Unit("660000000000000000000002", MmoTypeCode.Npc, "村长");
            // Both units stand at (26, 26), so one ground tap there hits both and the picker
            // opens.
            var arrive = new Reply { Events = {
                Sub(SubEventCode.MmoInstanceAdd, player, new List<object>(), (byte)1, new Vector(26, 26)),
                Sub(SubEventCode.MmoInstanceAdd, npc, new List<object>(), (byte)1, new Vector(26, 26)) } };
            // The NPC menu is pushed as its own event code rather than as a sub-event. Its
            // extension is an array of serialized menu items.
            var menu = new Reply { Events = { new EventData { Code = (byte)EventCode.打开NPC菜单, Parameters = new Dictionary<byte, object> {
                { DataKey.模型编号, (short)1 }, { DataKey.名字, "村长" }, { DataKey.内容, "欢迎" },
                { DataKey.扩展, new[] { NetworkDataContract<NpcMenuItem>.Serialize(new NpcMenuItem { ActivityTypeId = 7, Title = "领取礼包", Code = 2 }) } } } } } };
            WithEvent(OperationEventCode.进度通知, arrive, () => WithEvent(OperationEventCode.当英雄到达目标地点, menu, () =>
            {
                EnterLevel();
                var units = MmoManager.Instance.MmoViewModelList;
                ClientFixture.Until(() => units.Count == 3 && units.All(u => u.MyBinder != null));
                // The ground tap (the engine's raycast) hits both units: the player picks one of them.
                HeroManager.Instance.OnPointerClickGround(new Vector3(26, 0, 26), units.Where(u => u.Id != HeroManager.Id).Select(u => u.MyBinder.gameObject).ToList());
                var picker = 视图_选择点击目标.Instance;
                Assert.True(picker.View.IsVisible);
                // The NPC is listed before the player even though it was added second.
                Assert.Equal(new[] { "村长", "甲" }, picker.ItemList.Select(i => i.PlayerName));
                // Picking the NPC makes the hero walk to it. The arrival operation, sent with the
                // NPC's id, is answered by the menu push.
                picker.ItemList[0].ClickCommand.Execute();

                ClientFixture.Until(() => 视图_NPC交互面板.Instance.View.IsVisible);
                var reached = client.Game.Received.Last(r => r.OperationCode == (byte)OperationCode.Event
                    && System.Convert.ToInt16(r.Parameters[(byte)ParameterCode.SubOperationCode]) == (short)OperationEventCode.当英雄到达目标地点);
                Assert.Contains(npc.Id, reached.Parameters.Values);
                var panel = 视图_NPC交互面板.Instance;
                Assert.Equal(("村长", "欢迎"), (panel.NpcName, panel.Content));
                Assert.Equal("领取礼包", panel.ItemList.Single().Title);
                panel.ItemList[0].ClickCommand.Execute();
                ClientFixture.Until(() => client.SentCount(OperationEventCode.点击NPC菜单项) > 0);
                var click = client.Game.Received.Last(r => r.OperationCode == (byte)OperationCode.Event
                    && System.Convert.ToInt16(r.Parameters[(byte)ParameterCode.SubOperationCode]) == (short)OperationEventCode.点击NPC菜单项);
                // The menu click sends the item's ActivityTypeId 7 and Code 2 as bytes, ordered by
                // key, with the sub-operation code left out.
                Assert.Equal(new object[] { (byte)7, (byte)2 }, click.Parameters.Where(p => p.Key != (byte)ParameterCode.SubOperationCode).OrderBy(p => p.Key).Select(p => p.Value));
                Assert.False(panel.View.IsVisible);
            }));
        }

        [Fact]
        public void Hud_ShowsTheHeroAndCompanionFromTheHudSubEvents()
        {
            // The byte fields are percentages and exp is current over needed: hero HP 80 → 0.8, MP
            // 50 → 0.5, exp 30/120 = 0.25; companion HP 100 → 1, MP 40 → 0.4.
            var hud = new Reply { Events = {
                Sub(SubEventCode.角色_HUD, (short)1, (short)12, (byte)80, (byte)50),
                Sub(SubEventCode.角色_经验值, 30L, 120L),
                Sub(SubEventCode.武将_HUD, (short)1, (short)5, (byte)100, (byte)40) } };
            WithEvent(OperationEventCode.进度通知, hud, () =>
            {
                EnterLevel();
                var view = 视图_HUD.Instance;
                // The companion's HUD push is what sets HasActiveAnimal, so waiting on it means
                // all three sub-events have arrived.
                ClientFixture.Until(() => view.HasActiveAnimal);
                Assert.Equal((12, 0.8f, 0.5f, 0.25f), (view.PlayerLevel, view.PlayerHpBar, view.PlayerMpBar, view.PlayerExpBar));
                Assert.Equal((5, 1f, 0.4f), (view.AnimalLevel, view.AnimalHpBar, view.AnimalMpBar));
            });
        }

        [Fact]
        public void LocalTables_TheServersTableOperationsFillTheLocalTable()
        {
            // An animal as the server writes it: 0 id, 2 nickname, 3 level, 4 active.
            Dictionary<byte, object> Animal(string id, string name) =>
                new Dictionary<byte, object> { { 0, new ObjectId(id) }, { 2, name }, { 3, 3 }, { 4, true } };
            // A table push: key 0 is the table, 1 the operation, 2 the data.
            EventData Db(TableOperationCode op, object data, TableTypeCode table = TableTypeCode.Animal) => new EventData { Code = (byte)EventCode.DbEvent,
                Parameters = new Dictionary<byte, object> { { 0, (byte)table }, { 1, (byte)op }, { 2, data } } };
            // List two animals, add a third, then delete the first, which leaves 小黑 and 小花 in that
            // order.
            var tables = new Reply { Events = {
                Db(TableOperationCode.List, new[] { Animal("670000000000000000000001", "小白"), Animal("670000000000000000000002", "小黑") }),
                Db(TableOperationCode.Add, Animal("670000000000000000000003", "小花")),
                Db(TableOperationCode.Delete, new ObjectId("670000000000000000000001")),
                // The player at level 3, stage 0, with 150 exp: 10经验值 asks 400 for level 4.
                Db(TableOperationCode.Update, new Dictionary<byte, object> { { 5, 3 }, { 31, (byte)0 }, { 6, 150L } }, TableTypeCode.PlayerEntity) } };
            WithEvent(OperationEventCode.进度通知, tables, () =>
            {
                EnterLevel();
                // Waits for the add, the second of the table pushes.
                ClientFixture.Until(() => DBManager._AnimalTable.ItemList.Any(a => a.NickName == "小花"));
                Assert.Equal(new[] { "小黑", "小花" }, DBManager._AnimalTable.ItemList.Select(a => a.NickName));
                // The player update sets level, stage and exp in one push. The bar then follows
                // from the exp table row for the next level.
                ClientFixture.Until(() => DBManager.Player.Exp == 150);
                Assert.Equal(0.375f, global::Components.Player.Scripts.PlayerViewModel.Instance.AttributeDataContext.ExpBar);
            });
        }

        [Fact]
        public void Quests_PushedRowsAreListedFollowedAndDropped()
        {
            // Two quests are pushed once the client reports its progress; dropping one is answered by its removal.
            var quests = new Reply { Events = {
                Sub(SubEventCode.刷新任务栏, (byte)3, (byte)0, "拜见村长", "去找村长", true, "主线"),
                Sub(SubEventCode.刷新任务栏, (byte)4, (byte)0, "清理山贼", "击败3个山贼", true, "支线") } };
            // Dropping a quest is answered with a removal that carries its id, 4.
            var dropped = new Reply { Events = { Sub(SubEventCode.撤销任务, 4) } };
            WithEvent(OperationEventCode.进度通知, quests, () => WithEvent(OperationEventCode.撤销任务, dropped, () =>
            {
                EnterLevel();
                var bar = 视图_任务栏.Instance;
                ClientFixture.Until(() => bar.ItemList.Count == 2);
                // The latest pushed row is selected and listed first.
                Assert.Equal(new[] { "清理山贼", "拜见村长" }, bar.ItemList.Select(i => i.Title));

                int follows = client.SentCount(OperationEventCode.自动完成任务);
                // Clicking the second row, 拜见村长, sends the auto-complete request and moves that
                // quest to the top.
                bar.ItemList[1].ClickCommand.Execute();
                ClientFixture.Until(() => client.SentCount(OperationEventCode.自动完成任务) > follows);
                Assert.Equal("拜见村长", bar.ItemList[0].Title);

                // The drop goes out as the 撤销任务 operation, and its reply removes row 4, leaving
                // 拜见村长 alone.
                bar.ItemList.Single(i => i.Id == 4).DropCommand.Execute();
                ClientFixture.Until(() => bar.ItemList.Count == 1);
                Assert.Equal("拜见村长", bar.ItemList[0].Title);
            }));
        }
    }
}
