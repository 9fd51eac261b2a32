using System.Collections.Generic;
using System.Linq;
using Assets.Other.Components.Map.Scripts;
using Components.IPL.Scripts;
using Components.Player.Scripts;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Stubs.GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Hope.Tests
{
    [Collection("client")]
    public class CharacterAndLinkTests
    {
        readonly ClientFixture client;

        public CharacterAndLinkTests(ClientFixture client) => this.client = client;

        /// <summary>Logged in; the anti-addiction check already passed.</summary>
        void BootLoggedIn()
        {
            var (account, token) = client.Account();
            client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
            // This is set after boot and before entering the game, so the check does not stop
            // EnterGame.
            TaptapManager.IsChinaVerify = true;
        }

        /// <summary>
        /// This counts the requests the game stub received with this operation code.
        /// </summary>
        int Count(OperationCode code) => client.Game.Received.Count(r => r.OperationCode == (byte)code);

        [Fact]
        public void CreateCharacter_NoPlayerOpensTheCreateScene_AnEmptyNameIsRefused_ThenCreateAndEnter()
        {
            // The reply table is shared by every test in the collection. These entries are saved
            // so the finally block can put them back.
            var ops = client.Replies.Operations;
            var auth = ops[(byte)OperationCode.Auth];
            var enterGame = ops[(byte)OperationCode.EnterGame];
            try
            {
                // An account with no character: Auth lists none, EnterGame answers NoPlayer.
                ops[(byte)OperationCode.Auth] = new Reply { Parameters = new Dictionary<byte, object>(auth.Parameters) { [1] = new Dictionary<byte, object>[0] } };
                ops[(byte)OperationCode.EnterGame] = new Reply { ReturnCode = ReturnCode.NoPlayer };
                ops[(byte)OperationCode.CreatePlayer] = new Reply
                {
                    Parameters = { [1] = new Dictionary<byte, object> { [1] = 0, [2] = 7, [3] = "新人" } },
                };
                BootLoggedIn();
                视图_主页默认界面.Instance.EnterGame();
                ClientFixture.Until(() => CreateCharacterViewModel.Instance != null && CreateCharacterViewModel.Instance.ViewModelList.Count > 0);
                Assert.Equal(GameManager.Settings.CreateCharacterSceneName, SceneManager.GetActiveScene().name);
                Assert.NotNull(Level2_IPL.Instance);
                var create = CreateCharacterViewModel.Instance;
                // Only enabled characters are offered, and the first is preselected.
                Assert.Equal(MetaTable<CharacterObject>.ItemList.Count(c => c.Enable), create.ViewModelList.Count);
                Assert.True(create.ViewModelList[0].Selected);
                ClientFixture.Until(() => create.ModelContainer.GetComponentInChildren<CharacterModel>() != null);

                // Nothing is sent for an empty name: one CreatePlayer in all, counted below.
                int created = Count(OperationCode.CreatePlayer);
                create.PlayerName = "";
                create.OnClickCreateCharacter();
                Assert.Equal("名字不能为空", TopMessageViewModel.Instance.Message);
                Assert.True(create.CreateButton.interactable);

                // EnterGame's normal reply is restored before the valid create, so entering the
                // level succeeds after the character is made.
                ops[(byte)OperationCode.EnterGame] = enterGame;
                create.PlayerName = "新人";
                create.OnClickCreateCharacter();
                ClientFixture.Until(() => Level3_IPL.Instance != null && Level3_IPL.Instance.Ready);
                var request = client.Game.Received.Last(r => r.OperationCode == (byte)OperationCode.CreatePlayer);
                Assert.Equal(created + 1, Count(OperationCode.CreatePlayer));
                Assert.Equal(create.ViewModelList[0].Meta.Id, request.Parameters[1]);
                Assert.Equal("新人", request.Parameters[2]);
                Assert.Equal(7, client.Game.Received.Last(r => r.OperationCode == (byte)OperationCode.EnterGame).Parameters[1]);
                Assert.Equal(GameManager.Settings.LevelSceneName, SceneManager.GetActiveScene().name);
            }
            finally
            {
                // CreatePlayer had no entry before this test, so its entry is removed rather than
                // restored.
                ops[(byte)OperationCode.Auth] = auth;
                ops[(byte)OperationCode.EnterGame] = enterGame;
                ops.Remove((byte)OperationCode.CreatePlayer);
            }
        }

        [Fact]
        public void DroppedLink_InTheLevel_ShowsTheDialogAndReconnectsWithAuthOnceTheServerIsBack()
        {
            // The port is kept so the game stub restarts on the same address the client reconnects
            // to.
            int port = client.Api.GameServerPort;
            // This tracks whether the stub is up, so the finally block restarts it only if the
            // test stopped it.
            bool listening = true;
            try
            {
                BootLoggedIn();
                视图_主页默认界面.Instance.EnterGame();
                ClientFixture.Until(() => Level3_IPL.Instance != null && Level3_IPL.Instance.Ready && MapManager.Meta != null);
                // The dialog shows only from the view's third poll (1.5 s) on: the player has played a while.
                float entered = Time.time;
                ClientFixture.Until(() => Time.time > entered + 2);
                // These counts are taken before the drop. The reconnect then shows as new Auth and
                // EnterGame requests.
                int auths = Count(OperationCode.Auth), enters = Count(OperationCode.EnterGame);
                var level = Level3_IPL.Instance;

                client.Game.Stop();
                listening = false;
                ClientFixture.Until(() => 视图_网络异常.Instance.View.IsVisible);
                Assert.True(视图_网络异常.Instance.IsReconnect);
                Assert.NotEqual(StatusCode.Connect, NetworkFactory.StatusCode);

                client.Game.Start(port);
                listening = true;
                // Reconnecting sends a fresh Auth, and the dialog hides once the link is back.
                ClientFixture.Until(() => Count(OperationCode.Auth) > auths && !视图_网络异常.Instance.View.IsVisible);
                Assert.Equal(StatusCode.Connect, NetworkFactory.StatusCode);
                Assert.False(视图_网络异常.Instance.IsReconnect);
                // Auth's reply enters the game again, and the level already loaded stays.
                ClientFixture.Until(() => Count(OperationCode.EnterGame) > enters);
                EngineHost.RunUntil(() => false, 0.5f);
                // Entering again reuses the loaded level instance instead of loading the scene
                // anew.
                Assert.Same(level, Level3_IPL.Instance);
                Assert.Equal(GameManager.Settings.LevelSceneName, SceneManager.GetActiveScene().name);
            }
            finally
            {
                // A failing test would otherwise leave the stub down for every later test in the
                // collection.
                if (!listening) client.Game.Start(port);
            }
        }
    }
}
