using System.IO;
using Assets.Other.Components.Map.Scripts;
using Components.IPL.Scripts;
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
            client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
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
    }
}
