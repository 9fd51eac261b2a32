using System.Linq;
using Assets.Other.Components.Map.Scripts;
using Components.IPL.Scripts;
using Components.Mmo.Scripts;
using Hope.Common.Code;
using Hope.Common.Model;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    [Collection("client")]
    public class WorldTests
    {
        readonly ClientFixture client;

        public WorldTests(ClientFixture client) => this.client = client;

        /// <summary>Logged in behind the anti-addiction check, entered the game, map loaded and hero placed.</summary>
        void EnterLevel()
        {
            var (account, token) = client.Account();
            client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
            TaptapManager.IsChinaVerify = true;
            视图_主页默认界面.Instance.EnterGame();
            ClientFixture.Until(() => Level3_IPL.Instance != null && Level3_IPL.Instance.Ready && MapManager.Meta != null
                && HeroManager.Instance.ViewModel?.MyBinder != null && HeroManager.ClientReady);
        }

        int Sent(OperationEventCode code) => client.Game.Received.Count(r =>
            r.OperationCode == (byte)OperationCode.Event && System.Convert.ToInt16(r.Parameters[(byte)ParameterCode.SubOperationCode]) == (short)code);

        [Fact]
        public void LoadMap_PlacesTheHeroAndAnswersMapReady()
        {
            int ready = Sent(OperationEventCode.MapReady), relog = Sent(OperationEventCode.System_ClientReLogin);
            EnterLevel();
            ClientFixture.Until(() => Sent(OperationEventCode.进度通知) > 0 && !LevelLoadingScreen.Instance.isLoading);
            Assert.Equal(ready + 1, Sent(OperationEventCode.MapReady));
            Assert.Equal(relog, Sent(OperationEventCode.System_ClientReLogin));
            Assert.Equal("新手村", 视图_小地图HUD.Instance.MapName);
            var hero = HeroManager.Instance.ViewModel;
            Assert.Equal("Hero", hero.MmoName);
            Assert.Equal(new Vector3(25, 0, 25), hero.MyBinder.transform.position);
            Assert.True(HeroManager.HasMoveControl);
        }
    }
}
