using System.Collections.Generic;
using System.Linq;
using Hope.Stubs.GameServer;
using Assets.Other.Components.Map.Scripts;
using Components.IPL.Scripts;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Hope.Tests
{
    [Collection("client")]
    public class EnterGameTests
    {
        readonly ClientFixture client;

        public EnterGameTests(ClientFixture client) => this.client = client;

        /// <summary>Logged in with one character; the anti-addiction check already passed.</summary>
        void BootLoggedIn()
        {
            var (account, token) = client.Account();
            // The saved id and token are set before boot, so the client starts already logged in.
            client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
            // Set after boot, so that what boot does can't overwrite it.
            TaptapManager.IsChinaVerify = true;
        }

        [Fact]
        public void EnterGame_AuthThenEnterGameThenTheLevelScene()
        {
            BootLoggedIn();
            视图_主页默认界面.Instance.EnterGame();
            ClientFixture.Until(() => Level3_IPL.Instance != null && Level3_IPL.Instance.Ready && MapManager.Meta != null);
            Assert.Equal(GameManager.Settings.LevelSceneName, SceneManager.GetActiveScene().name);
            Assert.Equal("Hero", HeroManager.HeroName);
            Assert.Equal("新手村", 视图_小地图HUD.Instance.MapName);
        }

        /// <summary>Runs the test with the game server answering op as given, then restores its reply.</summary>
        void WithReply(OperationCode op, Reply reply, System.Action test)
        {
            // The replies are shared by the collection. The finally puts the old one back even
            // when the test fails, so later tests still get it.
            var saved = client.Replies.Operations[(byte)op];
            client.Replies.Operations[(byte)op] = reply;
            try { test(); }
            finally { client.Replies.Operations[(byte)op] = saved; }
        }

        [Fact]
        public void EnterGame_ABannedAccountAndATooOldClientAreAnsweredAsTheCodeSays()
        {
            // A refused auth leaves the player on the home scene with the enter button usable
            // again.
            WithReply(OperationCode.Auth, new Reply { ReturnCode = 105, DebugMessage = "ban_user" }, () =>
            {
                BootLoggedIn();
                视图_主页默认界面.Instance.EnterGame();
                ClientFixture.Until(() => TopMessageViewModel.Instance.Message == "账号被禁用");
                Assert.True(视图_主页默认界面.Instance.EnterGameButton.interactable);
                Assert.Equal(GameManager.Settings.HomeSceneName, SceneManager.GetActiveScene().name);
            });
            // This return code opens the update view and marks the client's version invalid.
            WithReply(OperationCode.Auth, new Reply { ReturnCode = 108 }, () =>
            {
                BootLoggedIn();
                视图_主页默认界面.Instance.EnterGame();
                ClientFixture.Until(() => 视图_客户端更新.Instance.View.IsVisible);
                Assert.False(GameManager.VersionValid);
            });
        }

        [Fact]
        public void EnterGame_ASwitchToACrossServerKeepsTheHomeServer()
        {
            var cross = new Reply { ReturnCode = ReturnCode.world_swith_to_cross, Parameters = { { 1, 9 }, { 2, "跨服" } } };
            WithReply(OperationCode.EnterGame, cross, () =>
            {
                BootLoggedIn();
                视图_主页默认界面.Instance.EnterGame();
                // The client leaves for the cross server (Server1, where nothing listens in the tests).
                ClientFixture.Until(() => GameManager.DisconnectReason == GameManager.ClientDisconnectReason.进入跨服
                    && NetworkFactory.StatusCode == StatusCode.ExceptionOnConnect);
                // The home server is kept as the original while the current id and name come from
                // the switch reply.
                Assert.Equal((1, "Local"), (GameManager.OriginalServerId, GameManager.OriginalServerName));
                Assert.Equal((9, "跨服"), (GameManager.ServerId, GameManager.ServerName));
            });
        }

        [Fact]
        public void ClientUpdate_TheServersNewVersionPushInTheLevelOpensTheUpdateView()
        {
            var push = new Reply { Events = { client.Replies.SubEvent((short)SubEventCode.客户端文件最新版本,
                new Dictionary<byte, object> { { 1, "修复了战斗" }, { 2, "http://127.0.0.1/hope.apk" }, { 3, "hope" } }) } };
            // The push rides on the reply to CliFinishLoad, so it arrives only once the level has
            // finished loading.
            client.WithEvents(new Dictionary<OperationEventCode, Reply> { [OperationEventCode.CliFinishLoad] = push }, () =>
            {
                client.EnterLevel();
                ClientFixture.Until(() => 视图_客户端更新.Instance.View.IsVisible);
                Assert.Equal(("修复了战斗", "http://127.0.0.1/hope.apk"), (视图_客户端更新.Instance.Content, 视图_客户端更新.Instance.Url));
            });
        }

        [Fact]
        public void EnterGame_WithSeveralCharactersThePickedOneEnters()
        {
            // One auth entry per character: key 1 is the id that EnterGame later sends, key 4 the
            // name.
            Dictionary<byte, object> Player(int id, string name) =>
                new Dictionary<byte, object> { { 1, id }, { 2, 5 }, { 3, (byte)1 }, { 4, name } };
            var auth = new Reply { Parameters = { { 1, new[] { Player(1, "甲"), Player(2, "乙") } } } };
            WithReply(OperationCode.Auth, auth, () =>
            {
                BootLoggedIn();
                视图_主页默认界面.Instance.EnterGame();
                ClientFixture.Until(() => 视图_选择角色.Instance.View.IsVisible);
                Assert.Equal(2, 视图_选择角色.Instance.PlayerList.Count);

                // Picking a character returns to the home view; entering again sends that
                // character's id.
                视图_选择角色.Instance.PlayerList[1].SelectCommand.Execute();
                // Back home the old link is closed before the player presses enter again.
                ClientFixture.Until(() => 视图_主页默认界面.Instance.View.IsVisible && NetworkFactory.StatusCode != StatusCode.Connect);
                视图_主页默认界面.Instance.EnterGame();
                ClientFixture.Until(() => Level3_IPL.Instance != null && Level3_IPL.Instance.Ready);
                var enter = client.Game.Received.Last(r => r.OperationCode == (byte)OperationCode.EnterGame);
                Assert.Equal(2, enter.Parameters[1]);
            });
        }
    }
}
