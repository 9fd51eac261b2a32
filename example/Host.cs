// The host's part of the start: what Unity does around the client's scripts. Scenes and Doozy graphs are
// engine assets and are not written: each scene below only names the real classes it holds, and each graph
// node the views it shows.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Assets.Other.Components.Map.Scripts;
using Components.Battle.Scripts;
using Components.IPL.Scripts;
using Components.Mmo.Scripts;
using Components.Player.Scripts;
using Doozy.Engine.Nody;
using Doozy.Engine.Nody.Models;
using Doozy.Engine.UI;
using Hope.Client;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Newtonsoft.Json;
using UnityEngine;

namespace Hope.Example
{
    public static class Host
    {
        public static LocalGameSettings LocalSettings;
        public static GameSettings Settings;

        static string AssetFile(string name) => Path.Combine(EngineHost.AssetFolder, name);

        static T Asset<T>(string name) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            JsonConvert.PopulateObject(File.ReadAllText(AssetFile(name)), asset);
            return asset;
        }

        /// <summary>
        /// Forgets the previous run (objects, scenes, prefs) and registers the scenes; persistentDataPath
        /// is where PlayerPrefs live.
        /// </summary>
        public static void Setup(string persistentDataPath = null)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // As a new process would: the old link closed, then every object gone.
            if (NetworkFactory.Instance != null) NetworkFactory.Instance.Disconnect();
            EngineHost.Reset();
            NetworkFactory.StatusCode = ExitGames.Client.Photon.StatusCode.Disconnect;
            if (persistentDataPath != null) EngineHost.PersistentDataPath = persistentDataPath;
            LocalSettings = Asset<LocalGameSettings>("LocalGameSettings.json");
            Settings = Asset<GameSettings>("GameSettings.json");
            AdFunctionScriptOld.RewardAdWatched -= AdWatched;
            AdFunctionScriptOld.RewardAdWatched += AdWatched;
            AdFunctionScriptOld.AdLoaded -= AdLoaded;
            AdFunctionScriptOld.AdLoaded += AdLoaded;
            EngineHost.RegisterScene("Level0", 0, Level0);
            EngineHost.RegisterScene(Settings.HomeSceneName, 1, HomeScene);
            EngineHost.RegisterScene(Settings.CreateCharacterSceneName, 2, CreateCharacterScene);
            EngineHost.RegisterScene(Settings.LevelSceneName, 3, LevelScene);
            EngineHost.RegisterScene(TTGameSceneName, 4, TTGameScene);
            EngineHost.RegisterScene(TestSceneName, 5, TestScene);
            // The level's views are prefabs that Level3_IPL instantiates by label: every view of the client
            // that no earlier scene holds.
            var earlier = new[] { typeof(LoadingViewModel), typeof(视图_更新进度), typeof(视图_主页默认界面), typeof(视图_服务器列表),
                typeof(视图_用户登录), typeof(视图_用户注册), typeof(视图_设定密码), typeof(视图_选择角色), typeof(视图_公告),
                typeof(TopMessageViewModel), typeof(视图_冒泡消息), typeof(LevelLoadingScreen), typeof(TTGameManager) };
            foreach (var type in typeof(GameManager).Assembly.GetTypes().Where(t => IsView(t) && !earlier.Contains(t)))
                EngineHost.RegisterPrefab(type.Name, go =>
                {
                    View(type, type.Name == "视图_网络异常" ? "其他" : "Dock", null, go);
                    // The tower's prefab holds the award texts of the top three; blank here.
                    go.GetComponent<视图_通天塔>()?.前三名奖励内容.AddRange(new[] { "", "", "" });
                    MiniMap(go.GetComponent<视图_小地图>());
                    Parts(go);
                    Sellers(go);
                    // The character equipment detail's refine button leads on to the refine node.
                    if (go.GetComponent<视图_角色装备详情>() is { } detail) detail.NextNodeName = "角色装备炼化";
                    BattleOrders(go.GetComponent<视图_战斗_手动指令>());
                    GuideButtons(go);
                    TaskRows(go.GetComponent<视图_任务栏>());
                }, Settings.Level3_UI_Label);
            // The battle panel's model is one of the level's UI prefabs too.
            EngineHost.RegisterPrefab(nameof(战斗界面), go => Wire(go.AddComponent<战斗界面>(), null), Settings.Level3_UI_Label);
            // The map's teleporter: its data and the trigger the hero's footer walks into.
            EngineHost.RegisterPrefab("Teleporter", go => { go.AddComponent<MmoTeleporter>(); go.AddComponent<BoxCollider2D>().isTrigger = true; });
            // The model prefabs under their label, ready before the patch view lists it; the skill effects, each holding its
            // BattleSpell, which the level's battles and the test scene's debugger play.
            Models();
            foreach (var effect in Enum.GetNames(typeof(EffectTypeCode))) EngineHost.RegisterPrefab("技能特效/" + effect + ".prefab", go => go.AddComponent<BattleSpell>());
        }

        /// <summary>The character's manual-order panel: a button for each of its orders.</summary>
        static void BattleOrders(视图_战斗_手动指令 panel)
        {
            if (panel == null) return;
            BattleOrders(panel.gameObject, BiOwner.人物, ("物理攻击", typeof(BI_物理攻击)), ("技能1", typeof(BI_技能)), ("技能2", typeof(BI_技能)),
                ("道具", typeof(BI_道具)), ("防御", typeof(BI_防御)), ("保护", typeof(BI_保护)), ("召唤", typeof(BI_召唤)), ("召还", typeof(BI_召还)), ("逃跑", typeof(BI_逃跑)));
        }

        /// <summary>A manual-order panel's buttons, each holding its instruction and the setter that hands it to the battle panel as the owner's.</summary>
        static void BattleOrders(GameObject panel, BiOwner owner, params (string Name, Type Type)[] orders)
        {
            foreach (var (name, type) in orders)
                Button<BattleInstructionSetter>(panel, name, setter =>
                {
                    setter.BI = (BattleInstruction)setter.gameObject.AddComponent(type);
                    Wire(setter.BI, null);
                    if (setter.BI is BI_技能 skill) skill.SkillIndex = (byte)(name == "技能1" ? 1 : 2);
                    setter.Owner = owner;
                });
        }

        /// <summary>The guide ids each view asks the server for; its prefab holds a button for each.</summary>
        static readonly (Type View, short[] Ids)[] Guides = { (typeof(视图_武将), new short[] { 200, 4 }), (typeof(视图_装备库), new short[] { 3 }) };

        static void GuideButtons(GameObject view)
        {
            foreach (var id in Guides.Where(g => view.GetComponent(g.View) != null).SelectMany(g => g.Ids))
                Button<GuideButton>(view, "guide " + id, b =>
                {
                    b.GuideId = id;
                    ((RectTransform)b.transform).sizeDelta = new Vector2(80, 40);
                });
        }

        /// <summary>
        /// The quest bar's list: its scroll rect's viewport and content, and a row under the content for each quest, whose
        /// prefab hands the row and its button to the row's model for the guide.
        /// </summary>
        static void TaskRows(视图_任务栏 bar)
        {
            if (bar == null) return;
            bar.ScrollRect.viewport = (RectTransform)Child(bar.ScrollRect, "Viewport");
            bar.ScrollRect.content = (RectTransform)Child(bar.ScrollRect.viewport, "Content");
            bar.ItemList.CollectionChanged += (_, e) =>
            {
                foreach (视图_任务栏.ItemViewModel vm in e.NewItems ?? new object[0])
                {
                    vm.Rect = (RectTransform)Child(bar.ScrollRect.content, "quest " + vm.Id);
                    vm.ButtonRect = (RectTransform)Child(vm.Rect, "Button");
                    vm.ButtonRect.gameObject.AddComponent<UnityEngine.UI.Button>();
                }
                foreach (视图_任务栏.ItemViewModel vm in e.OldItems ?? new object[0])
                    if (vm.Rect != null) UnityEngine.Object.Destroy(vm.Rect.gameObject);
            };
        }

        /// <summary>The ad SDK's callbacks, as the scene hands them on: an ad loaded, shown by the ad-points game.</summary>
        static void AdLoaded()
        {
            if (TTAdManager.Instance != null) TTAdManager.Instance.OnAdLoad();
        }

        /// <summary>A rewarded ad watched to its end: the ad-points game settles it, the client's views claim it, then it is closed.</summary>
        static void AdWatched(string rid)
        {
            if (TTGameManager.Instance != null)
            {
                TTGameManager.Instance.OnVideoComplete(rid);
                return;
            }
            视图_浏览广告.OnVideoComplete();
            视图_浏览广告.OnAdClosed();
            if (视图_广告特权.Instance != null) 视图_广告特权.Instance.OnVideoComplete(rid);
        }

        /// <summary>The minimap prefab: its map rect takes the clicks, its templates are an NPC marker and a teleporter label.</summary>
        static void MiniMap(视图_小地图 map)
        {
            if (map == null) return;
            map.MiniMapRect.gameObject.AddComponent<MiniMapDriver>();
            Wire(map.npcItemTemplate.AddComponent<MiniMapNpcItem>(), null);
            map.teleportTemplate.AddComponent<UnityEngine.UI.Text>();
        }

        /// <summary>The NPC shops' prefabs name their seller: an NPC of 7地图单位, whose goods are in 23商店物品.</summary>
        static void Sellers(GameObject go)
        {
            var drugs = go.GetComponent<视图_药店>();
            if (drugs != null) drugs.SellerName = "药店掌柜";
            var goods = go.GetComponent<视图_杂货店>();
            if (goods != null) goods.SellerName = "杂货商";
        }

        static bool IsView(Type t)
        {
            if (t.IsAbstract || t.IsGenericType || !typeof(MonoBehaviour).IsAssignableFrom(t)) return false;
            if (t.Name.StartsWith("视图_")) return true;
            for (var b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(BaseViewModel<>)) return true;
            return false;
        }

        public const string TTGameSceneName = "TTGame";

        /// <summary>
        /// The ad-points leaderboard game, a product of its own on the same scripts: its one scene holds the TapTap,
        /// ad and leaderboard managers, their inspector values from TTGame.json.
        /// </summary>
        static void TTGameScene()
        {
            Messages();
            var values = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(AssetFile("TTGame.json")));
            JsonConvert.PopulateObject(values[nameof(TTTapManager)].ToString(), Object<TTTapManager>());
            JsonConvert.PopulateObject(values[nameof(TTAdManager)].ToString(), Object<TTAdManager>());
            View<TTGameManager>("TTGame");
            View<global::Components.CommonUi.Scripts.视图_礼物提示框>("GamePanel");
            // The camera the share shot renders through.
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        }

        public const string TestSceneName = "TestScene";

        /// <summary>
        /// The developers' test scene: the battle-effect debugger with every effect the battle plays, the icon loader,
        /// two battle models and a character model with their animation tools, the fight test's boxes, the binding
        /// test, and the GameManager3/NetworkFactory3 harness on the game server that TestScene.json names.
        /// </summary>
        static void TestScene()
        {
            var values = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(AssetFile("TestScene.json")));
            Object<GameManager3>();
            JsonConvert.PopulateObject(values[nameof(NetworkFactory3)].ToString(), Object<NetworkFactory3>());
            var effects = Enum.GetNames(typeof(EffectTypeCode));
            var debugger = Object<SpellDebuggerViewModel>();
            debugger.SpellList.AddRange(effects);
            debugger.Character = Child(debugger, "Character").gameObject.AddComponent<CharacterModelBox>();
            debugger.Effects = effects.Select(e => Child(debugger, e).gameObject).ToArray();
            Object<IconLoaderTest>();
            var models = Object<ModelTest>();
            models.CampA = Model<BattleAnimancerUnit>(models, "CampA");
            models.CampB = Model<BattleAnimancerUnit>(models, "CampB");
            var animation = Object<DebugAnimation>();
            animation.Model = Model<CharacterModel>(animation, "Model");
            new GameObject("left box");
            new GameObject("right box");
            Object<fighttest>();
            Object<TestBind>();
        }

        /// <summary>A model with its Animancer, each animation transition holding a blank clip; their lengths, 1 s, 2 s, … in field order, tell them apart.</summary>
        static T Model<T>(Component parent, string name) where T : MonoBehaviour
        {
            var go = Child(parent, name).gameObject;
            go.SetActive(false);
            go.AddComponent<Animancer.AnimancerComponent>();
            var model = go.AddComponent<T>();
            float length = 1;
            foreach (var field in typeof(T).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(Animancer.ClipState.Transition)))
                field.SetValue(model, new Animancer.ClipState.Transition { Clip = Child(model, field.Name).gameObject, Length = length++ });
            go.SetActive(true);
            return model;
        }

        /// <summary>Scene 0: the persistent managers and the patch view its graph opens first.</summary>
        static void Level0()
        {
            Managers();
            Object<Level0_IPL>();
            Graph("Level0", ("default", new[] { View<视图_更新进度>("Level0") }));
        }

        /// <summary>The managers scene 0 holds, which live on through every later scene.</summary>
        public static void Managers()
        {
            Object<GameManager>();
            Object<NetworkFactory>();
            View<LoadingViewModel>("GamePanel", "loading");
            Object<TaptapManager>();
        }

        /// <summary>HomeScene: server list, log-in, characters, announcement.</summary>
        static void HomeScene()
        {
            Object<Level1_IPL>();
            Object<LoginController>();
            Object<WechatListener>();
            Messages();
            var home = View<视图_主页默认界面>("Level1");
            var servers = View<视图_服务器列表>("Level1");
            var login = View<视图_用户登录>("Level1");
            var register = View<视图_用户注册>("Level1");
            var password = View<视图_设定密码>("Level1");
            var players = View<视图_选择角色>("Level1");
            var notice = View<视图_公告>("Level1");
            View<视图_客户端更新>("其他");
            var graph = Graph("Level1", ("default", new UIView[0]), ("主页默认界面", new[] { home }),
                ("用户登录", new[] { home, login }), ("用户注册", new[] { home, register }), ("设定密码", new[] { home, password }),
                ("服务器列表", new[] { home, servers }), ("选择角色", new[] { players }), ("公告", new[] { home, notice }));
            graph.Graph.Nodes[0].Transitions["Level1 IPL 1"] = "主页默认界面";
            // The home screen's server button opens the picker; Back leads from the pickers and pop-ups to the home screen.
            graph.Graph.Nodes[1].Transitions["服务器列表"] = "服务器列表";
            foreach (var node in new[] { "服务器列表", "选择角色", "公告" })
                graph.Graph.GetNodeByName(node).Transitions[Doozy.Engine.SystemGameEvent.Back.ToString()] = "主页默认界面";
        }

        static void CreateCharacterScene()
        {
            Messages();
            Object<Level2_IPL>();
            Object<CreateCharacterViewModel>();
        }

        /// <summary>The label under which the model prefabs are addressable, as GameSettings' AddressableLabels lists it.</summary>
        const string ModelLabel = "模型";

        /// <summary>
        /// Each model prefab of the 模型 table and the default model: blank art holding the CharacterModel the scripts reach,
        /// under ModelLabel. The catalog holds them before the patch view loads the tables, so the rows are read from Excel.bytes.
        /// </summary>
        static void Models()
        {
            using var zip = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(AssetFile(Settings.ExcelZipName + ".bytes"))) { Password = GameManager.ConfigKey };
            while (zip.GetNextEntry().Name != "12模型.bytes") { }
            var book = new MemoryStream();
            zip.CopyTo(book);
            using var reader = ExcelDataReader.ExcelReaderFactory.CreateReader(book, MetaFactory.config);
            var prefabs = new System.Collections.Generic.List<string> { GameManager.DefaultModelName };
            // The first row is the header, as LoadStream reads it.
            reader.Read();
            while (reader.Read())
            {
                var row = new ModelObject();
                row.LoadFromReader(reader, null);
                prefabs.Add(row.ModelPrefab);
            }
            foreach (var prefab in prefabs)
                EngineHost.RegisterPrefab(prefab, go => Clips(go.AddComponent<CharacterModel>()), ModelLabel);
        }

        /// <summary>The model's animation clips (attack, hit, idle, walk, death): blank placeholders, as missing art is.</summary>
        static void Clips(CharacterModel model)
        {
            foreach (var field in typeof(CharacterModel).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(Animancer.ClipState.Transition)))
                field.SetValue(model, new Animancer.ClipState.Transition());
        }

        /// <summary>The level scene: its IPL and the views reached through X.Instance before the map loads.</summary>
        static void LevelScene()
        {
            Messages();
            Object<Level3_IPL>();
            Object<HeroManager>();
            MapUnits(Object<MmoManager>());
            Object<MapManager>();
            BattleUnits(Object<BattleManager>());
            Object<BattleGround>();
            Seats(Object<BattlePosition>());
            Object<AstarPath>();
            Object<PangleManager>();
            Object<PayController>();
            Object<WechatListener>();
            Object<AdminGestureListener>();
            // The input controller under its scene name, the main camera and the master canvas the share button hides the controller and switches for a shot.
            Object<PlayerInputController>().gameObject.name = "Player Input Controller";
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            new GameObject("Canvas - MasterCanvas Expand", typeof(Canvas), typeof(UICanvas));
            // The guide: its manager, the highlight mask over the target button and the model its text binds to.
            Object<GuideManager>();
            Object<RectGuidanceController>();
            Object<新手指引>();
            PlayerPanel();
            View<LevelLoadingScreen>("GamePanel", "level loading");
            Graph("Dock", ("default", new UIView[0]), ("非战斗边栏", Views("Dock", "视图_Dock", "视图_HUD", "视图_小地图HUD")),
                ("战斗边栏", new UIView[0]), ("空节点", new UIView[0]));
            Graph("其他", ("default", new UIView[0]), ("充值", Views("Dock", "视图_充值")), ("货币商店", Views("Dock", "视图_货币商店")),
                ("静态货币商店", Views("Dock", "视图_静态货币商店")),
                ("聊天频道", Views("Dock", "视图_聊天频道")), ("分享界面", Views("Dock", "视图_分享界面")),
                ("客户端更新", Views("Dock", "视图_客户端更新")), ("活动界面", Views("Dock", "视图_活动")), ("排行榜", Views("Dock", "视图_排行榜")));
            Graph("攻城战", ("default", new UIView[0]), ("城池详情", Views("Dock", "视图_攻城战_城池详情")), ("SLG", Views("Dock", "视图_攻城战_SLG")));
            Graph("交易市场", ("default", new UIView[0]), ("上架物品", Views("Dock", "视图_交易_上架物品")),
                ("重新上架", Views("Dock", "视图_交易_重新上架")));
            PanelGraphs();
            BattleGraph();
        }

        /// <summary>The graphs whose nodes the character, hero, league and friend views load: each node shows the view it names.</summary>
        static void PanelGraphs()
        {
            Graph("角色", ("default", new UIView[0]), ("角色装备升级", Views("Dock", "视图_角色装备升级")),
                ("角色装备炼化", Views("Dock", "视图_角色装备炼化")), ("技能洗练", Views("Dock", "视图_角色洗练技能")));
            Graph("武将", ("default", new UIView[0]), ("武将装备升级", Views("Dock", "视图_武将装备升级")),
                ("武将装备炼化", Views("Dock", "视图_武将装备炼化")), ("技能洗练", Views("Dock", "视图_武将洗练技能")));
            Graph("联赛", ("default", new UIView[0]), ("排位赛", Views("Dock", "视图_排位赛")));
            // The mail's replay button sends every graph home before the battle plays.
            Graph("好友", ("default", new UIView[0]));
        }

        /// <summary>
        /// The battle panel's graph (战斗界面 and the battle instructions load its nodes): the character's order panel,
        /// the hero's, the auto panel with the saved orders, the target prompt (战斗界面's action name and text), the
        /// summon list (召唤视图) and the prop list (道具视图). The battle's end leaves them.
        /// </summary>
        static void BattleGraph()
        {
            var target = Views("战斗", "选择目标");
            var props = Views("战斗", "道具视图");
            // The hero's manual-order panel: the orders that are not the character's own (skills, summons, fleeing).
            var heroOrders = Views("战斗", "武将手动指令");
            BattleOrders(heroOrders[0].gameObject, BiOwner.武将, ("物理攻击", typeof(BI_物理攻击)), ("道具", typeof(BI_道具)), ("防御", typeof(BI_防御)), ("保护", typeof(BI_保护)));
            var graph = Graph("战斗", ("default", new UIView[0]), ("人物手动指令", Views("Dock", "视图_战斗_手动指令")),
                ("武将手动指令", heroOrders), ("自动战斗", Views("Dock", "视图_战斗_自动指令")), ("无指令", new UIView[0]),
                ("选择人物攻击目标", target), ("选择人物技能目标", target), ("选择人物道具目标", target), ("选择武将道具目标", target),
                ("人物召唤", Views("战斗", "召唤视图")), ("人物道具", props), ("武将道具", props));
            foreach (var node in graph.Graph.Nodes.Skip(1)) node.Transitions["战斗结束"] = "default";
        }

        /// <summary>
        /// The map's unit list: each MmoItemViewModel of MmoManager gets an MmoItemBinder object, its
        /// serialized references filled as its prefab holds them; a unit removed from the list is destroyed.
        /// </summary>
        static void MapUnits(MmoManager mmo) => mmo.MmoViewModelList.CollectionChanged += (_, e) =>
        {
            foreach (Assets.Scripts.视图.MmoItemViewModel vm in e.NewItems ?? new object[0])
            {
                var go = new GameObject("mmo " + vm.Id);
                go.AddComponent<Peppermint.DataBinding.DataContext>().Source = vm;
                var box = go.AddComponent<CharacterModelBox>();
                box.FooterTrigger = Child(box, "Footer").gameObject.AddComponent<FooterTrigger>();
                box.FooterTrigger.gameObject.AddComponent<BoxCollider2D>();
                var binder = go.AddComponent<Peppermint.DataBinding.MmoItemBinder>();
                // The speech text sits in its own bubble, hidden until the unit speaks.
                var bubble = Child(binder, "Bubble");
                binder.MessageText = Child(bubble, "MessageText").gameObject.AddComponent<UnityEngine.UI.Text>();
                bubble.gameObject.SetActive(false);
                Wire(binder, null);
                binder.ModelBox = box;
                binder.MmoPath = go.AddComponent<MmoPath>();
                binder.ViewModel = vm;
            }
            foreach (Assets.Scripts.视图.MmoItemViewModel vm in e.OldItems ?? new object[0])
                if (vm.MyBinder != null) UnityEngine.Object.Destroy(vm.MyBinder.gameObject);
        };

        /// <summary>The battle's unit list: each BattleItemViewModel gets a BattleItemBinder object; a unit removed is destroyed.</summary>
        static void BattleUnits(BattleManager battle) => battle.BattleItemViewModelList.CollectionChanged += (_, e) =>
        {
            foreach (Assets.Scripts.视图.BattleItemViewModel vm in e.NewItems ?? new object[0])
            {
                var go = new GameObject("battle " + vm.BattleUnitId);
                go.AddComponent<Peppermint.DataBinding.DataContext>().Source = vm;
                go.AddComponent<CharacterModelBox>();
                go.AddComponent<Peppermint.DataBinding.BattleItemBinder>();
                // The collider a tap on the unit hits.
                go.AddComponent<BoxCollider>();
            }
            foreach (Assets.Scripts.视图.BattleItemViewModel vm in e.OldItems ?? new object[0])
                if (vm.Binder != null) UnityEngine.Object.Destroy(vm.Binder.gameObject);
        };

        /// <summary>The battle ground's seats: on each side of the screen a front and a rear row of five, each marked by a template object.</summary>
        static void Seats(BattlePosition position)
        {
            foreach (var camp in new[] { BattleScreenCamp.友方, BattleScreenCamp.对方 })
                foreach (var row in new[] { BattleRow.Front, BattleRow.Rear })
                    for (var order = 1; order <= 5; order++)
                    {
                        var seat = new CombatSeat(camp, row, (BattleUnitOrder)order, Vector3.zero) { Template = Child(position, camp + "_" + row + "_" + order).gameObject };
                        seat.Template.transform.position = new Vector3((camp == BattleScreenCamp.友方 ? -1 : 1) * (1 + (int)row), 0, order);
                        position.Seats.Add(seat);
                    }
        }

        /// <summary>The player panel as its prefab holds it: a tab panel whose 属性 page is first and whose 加点 page is the point editor.</summary>
        static void PlayerPanel()
        {
            var player = View<PlayerViewModel>("Dock").GetComponent<PlayerViewModel>();
            player.Panel = Child(player, "Panel").gameObject.AddComponent<PanelTab>();
            Wire(player.Panel, null);
            player.PointEditor = Child(player.Panel, "加点").gameObject.AddComponent<FreePointAllocationEditor>();
            player.PointEditor.DataContextName = nameof(FreePointAllocationEditor);
            foreach (var page in new[] { Child(player.Panel, "属性").gameObject, player.PointEditor.gameObject })
                player.Panel.Pages.Add(new PanelTab.Page { PageName = page.name, Btn = Child(player.Panel, page.name + "按钮").gameObject.AddComponent<UnityEngine.UI.Button>(), ItemList = new System.Collections.Generic.List<GameObject> { page } });
        }

        /// <summary>
        /// The buttons and scripts a level prefab holds beside its view, with their inspector values: the currency bar's
        /// "+" for each currency whose balance the token shop shows, the market's sales log, a red dot on the button of
        /// each alert, help and info, the activities' detail and menu buttons, the share and TapTap buttons and links,
        /// and the hero panel's growth-point editor.
        /// </summary>
        static void Parts(GameObject go)
        {
            if (go.GetComponent<视图_货币>() != null)
                foreach (var currency in new[] { CurrencyTypeCode.金币, CurrencyTypeCode.现金点券, CurrencyTypeCode.威望, CurrencyTypeCode.战圣币, CurrencyTypeCode.红宝石 })
                    Button<ClickCurrencyButton>(go, currency + "+", b => { b.Currency = currency; b.IsPlus = true; });
            if (go.GetComponent<视图_商品列表>() != null) Button<SubOperationSender>(go, "交易记录", s => s.Code = nameof(OperationEventCode.交易_查询));
            foreach (RedAlertType alert in Enum.GetValues(typeof(RedAlertType)))
                if (go.GetComponent(alert == RedAlertType.免费十连招募 ? typeof(视图_武将招募) : typeof(视图_Dock)) != null)
                    Button<红点控制器>(go, alert.ToString(), c =>
                    {
                        c.Target = Child(c, "红点").gameObject;
                        c.AlertType = alert;
                        c.AlertTypeList = new System.Collections.Generic.List<RedAlertType> { alert };
                    });
            if (go.GetComponent<视图_Dock>() != null) Button<帮助中心>(go, "帮助中心", h => h.Id = 1);
            if (go.GetComponent<视图_游戏基本信息>() != null) Button<ReadSystemConfigButton>(go, "系统配置", r => r.Id = 1);
            // Each activity view's own buttons name the activity its code looks up; the list's 师徒系统 has a fixed id.
            foreach (var (view, name) in new[] { (typeof(视图_通天塔), "通天塔"), (typeof(视图_个人联赛), "个人联赛") })
                if (go.GetComponent(view) != null)
                {
                    Button<ActivityInvoker>(go, "活动详情", a => a.ActivityName = name);
                    Button<ActivityOperationSender>(go, "基础数据", a => { a.ActivityName = name; a.Code = (byte)HopeActivityMenuAction.基础数据; });
                }
            if (go.GetComponent<视图_活动>() != null)
                Button<ActivityOperationSender>(go, "师徒系统", a => { a.ActivityId = VirtualActivityType.师徒系统; a.Code = (byte)HopeActivityMenuAction.基础数据; });
            if (go.GetComponent<视图_系统设置>() != null)
            {
                Child(go.transform, "截屏").gameObject.AddComponent<CaptureScreen>();
                Button<JoinQQGroup>(go, "加入QQ群", null);
                Button<TapReviewButton>(go, "TapTap评价", null);
                Button<UrlBrowser>(go, "官方网站", u => u.Url = "http://www.dalravan.example/");
            }
            if (go.GetComponent<视图_TapTap活动>() != null)
            {
                Button<CaptureButton>(go, "一键发布", c => c.Content = "");
                Button<TapSceneLoader>(go, "绑定TapTap", null);
            }
            if (go.GetComponent<视图_武将>() != null) Child(go.transform, "加点").gameObject.AddComponent<AnimalGainEditor>();
        }

        /// <summary>A button under parent holding T, its inspector values set before it wakes.</summary>
        static void Button<T>(GameObject parent, string name, Action<T> set) where T : Component
        {
            var go = Child(parent.transform, name).gameObject;
            go.SetActive(false);
            go.AddComponent<UnityEngine.UI.Button>();
            var component = go.AddComponent<T>();
            set?.Invoke(component);
            go.SetActive(true);
        }

        /// <summary>Stand-ins for views a prefab will hold, so a graph node can name them before they exist.</summary>
        static UIView[] Views(string category, params string[] names) => names.Select(n =>
        {
            var view = new GameObject(n).AddComponent<UIView>();
            view.ViewCategory = category;
            view.ViewName = n;
            return view;
        }).ToArray();

        static void Messages()
        {
            View<TopMessageViewModel>("GamePanel", "top message");
            View<视图_冒泡消息>("GamePanel");
        }

        /// <summary>A root object holding T, its inspector references filled as the scene would.</summary>
        public static T Object<T>() where T : Component
        {
            var component = new GameObject(typeof(T).Name).AddComponent<T>();
            Wire(component, null);
            return component;
        }

        /// <summary>A view: a UIView named category/name (the class name by default) and its view model.</summary>
        public static UIView View<T>(string category, string name = null) where T : Component => View(typeof(T), category, name);

        static UIView View(Type type, string category, string name, GameObject go = null)
        {
            go ??= new GameObject(type.Name);
            var view = go.AddComponent<UIView>();
            view.ViewCategory = category;
            view.ViewName = name ?? type.Name;
            Wire(go.AddComponent(type), view);
            return view;
        }

        /// <summary>A graph controller whose nodes show the given views; the first node is entered at Start.</summary>
        public static GraphController Graph(string controllerName, params (string Node, UIView[] Views)[] nodes)
        {
            var controller = new GameObject(controllerName + " graph").AddComponent<GraphController>();
            controller.ControllerName = controllerName;
            controller.Graph = ScriptableObject.CreateInstance<Graph>();
            foreach (var node in nodes)
                controller.Graph.AddNode(node.Node, node.Views.Select(v => (v.ViewCategory, v.ViewName)).ToArray());
            return controller;
        }

        static Transform Child(Component parent, string name)
        {
            var child = new GameObject(name).transform;
            child.SetParent(parent.transform);
            return child;
        }

        /// <summary>
        /// What a scene's serialized references give: the view, the settings assets, and for every other
        /// engine-side component field left empty a child object holding that component (a graph controller
        /// field stays empty: the scene points it at one of its graphs, which hold their nodes).
        /// </summary>
        static void Wire(Component component, UIView view)
        {
            for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    // A graph is an engine asset the host names only where a scene holds it (Graph above).
                    if (field.GetValue(component) != null || field.FieldType == typeof(GraphController)) continue;
                    if (field.FieldType == typeof(UIView)) field.SetValue(component, view);
                    else if (field.FieldType == typeof(LocalGameSettings)) field.SetValue(component, LocalSettings);
                    else if (field.FieldType == typeof(GameObject)) field.SetValue(component, Child(component, field.Name).gameObject);
                    else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                        field.SetValue(component, Activator.CreateInstance(field.FieldType));
                    else if (typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType.Assembly != typeof(GameManager).Assembly)
                    {
                        var child = Child(component, field.Name);
                        field.SetValue(component, field.FieldType == typeof(Transform) ? child : child.gameObject.AddComponent(field.FieldType));
                    }
                }
            }
        }
    }
}
