using System;
using System.Collections.Generic;
using Components.IPL.Scripts;
using System.Collections.Concurrent;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using System.IO;
using System.Linq;
using Hope.Example;
using Hope.Stubs.AdServer;
using Hope.Stubs.ApiServer;
using Hope.Stubs.GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    /// <summary>
    /// Both stand-in servers on 127.0.0.1 and a copy of the shipped assets whose settings point at them;
    /// each test boots the client through the example's host.
    /// </summary>
    public class ClientFixture : IDisposable
    {
        public readonly ReplyTable Replies;
        public readonly GameServer Game;
        public readonly ApiServer Api;
        public readonly AdServer Ads = new AdServer(("slot-a", 120), ("slot-b", 80));
        public readonly ConcurrentQueue<string> ApiLog = new ConcurrentQueue<string>();
        readonly string assets = Path.Combine(Path.GetTempPath(), "hope-tests-assets-" + Guid.NewGuid().ToString("N"));

        public ClientFixture()
        {
            Replies = ReplyTable.Load(Path.Combine(AppContext.BaseDirectory, "replies.json"));
            Game = new GameServer(Replies) { Log = _ => { } };
            Api = new ApiServer(Game.Start(0)) { Log = ApiLog.Enqueue };
            int apiPort = Api.Start(0);
            Directory.CreateDirectory(assets);
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Assets")))
                File.Copy(file, Path.Combine(assets, Path.GetFileName(file)));
            Point("GameSettings.json", s => s["ApiServer"] = "http://127.0.0.1:" + apiPort);
            Point("TTGame.json", s => s["TTTapManager"]["AdServer"] = "http://127.0.0.1:" + Ads.Start(0));
            Point("TestScene.json", s => s["NetworkFactory3"]["ServerUrl"] = "127.0.0.1:" + Api.GameServerPort);
        }

        /// <summary>Points an asset's setting at a stand-in of this fixture.</summary>
        void Point(string asset, Action<JObject> set)
        {
            var values = JObject.Parse(File.ReadAllText(Path.Combine(assets, asset)));
            set(values);
            File.WriteAllText(Path.Combine(assets, asset), values.ToString());
        }

        /// <summary>A fresh client with its own PlayerPrefs, at scene 0 or the given one; prefs is run before the first frame.</summary>
        public void Start(Action prefs = null, string scene = null)
        {
            EngineHost.AssetFolder = assets;
            Host.Setup(Path.Combine(assets, "prefs-" + Guid.NewGuid().ToString("N")));
            视图_服务器列表.SelectedServer = null;
            prefs?.Invoke();
            if (scene == null) EngineHost.LoadFirstScene();
            else UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        }

        /// <summary>Boots to the home screen, as a new user sees it after the patch.</summary>
        public void Boot(Action prefs = null)
        {
            Start(prefs);
            Until(() => 视图_主页默认界面.Instance != null && 视图_主页默认界面.Instance.View.IsVisible && Level1Done);
        }

        static bool Level1Done => 视图_服务器列表.SelectedServer != null;

        /// <summary>Logged in behind the anti-addiction check, then into the level.</summary>
        public void EnterLevel()
        {
            var (account, token) = Account();
            Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
            TaptapManager.IsChinaVerify = true;
            视图_主页默认界面.Instance.EnterGame();
            Until(() => Level3_IPL.Instance != null && Level3_IPL.Instance.Ready);
        }

        /// <summary>Runs the test with the game server answering these event operations, then restores the table.</summary>
        public void WithEvents(Dictionary<short, Reply> replies, Action test)
        {
            var saved = replies.Keys.ToDictionary(k => k, k => Replies.Events.GetValueOrDefault(k));
            foreach (var r in replies) Replies.Events[r.Key] = r.Value;
            try { test(); }
            finally
            {
                foreach (var s in saved)
                    if (s.Value == null) Replies.Events.Remove(s.Key);
                    else Replies.Events[s.Key] = s.Value;
            }
        }

        public void WithEvents(Dictionary<OperationEventCode, Reply> replies, Action test) =>
            WithEvents(replies.ToDictionary(r => (short)r.Key, r => r.Value), test);

        /// <summary>A reply pushing these sub-events in turn.</summary>
        public Reply Push(params (SubEventCode Code, Dictionary<byte, object> Parameters)[] events)
        {
            var reply = new Reply();
            foreach (var e in events) reply.Events.Add(Replies.SubEvent((short)e.Code, e.Parameters));
            return reply;
        }

        public Reply Push(SubEventCode code, Dictionary<byte, object> parameters) => Push((code, parameters));

        /// <summary>The event operations with this sub-operation code the client sent so far (past the first skip requests), oldest first.</summary>
        public IEnumerable<OperationRequest> SentEvents(short code, int skip = 0) => Game.Received.Skip(skip).Where(r =>
            r.OperationCode == (byte)OperationCode.Event && Convert.ToInt16(r.Parameters[(byte)ParameterCode.SubOperationCode]) == code);

        public OperationRequest LastSent(OperationEventCode code) => SentEvents((short)code).LastOrDefault();

        public int SentCount(OperationEventCode code) => SentEvents((short)code).Count();

        /// <summary>The latest bubble message shown.</summary>
        public static string LastBubble => 视图_冒泡消息.Instance.ItemViewModel.LastOrDefault()?.Content;

        /// <summary>What the client logs (to the console) while the action runs.</summary>
        public static string Logged(Action action)
        {
            var saved = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(saved); }
            return log.ToString();
        }

        public static void Until(Func<bool> condition, float seconds = 20) => Assert.True(EngineHost.RunUntil(condition, seconds));

        /// <summary>An account with a password, and its token.</summary>
        public (Account Account, string Token) Account(string password = "secret1")
        {
            var account = Api.Store.CreateAccount(null, "测试");
            Api.Store.SetPassword(account, password);
            return (account, Api.Store.IssueToken(account).AccessToken);
        }

        public string SmsCode(string mobile) =>
            ApiLog.Reverse().First(l => l.StartsWith("SMS code for " + mobile)).Split(' ').Last();

        public void Dispose()
        {
            Game.Stop();
            Api.Stop();
            Ads.Stop();
        }
    }

    [CollectionDefinition("client")]
    public class ClientCollection : ICollectionFixture<ClientFixture>
    {
    }
}
