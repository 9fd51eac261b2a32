/*
 * Checks the client from the patch to the home screen against the fixture's servers. It covers
 * loading the settings and meta tables, the server list with my characters, and each way of
 * signing in: account and password, quick play with the device, WeChat, and phone with an SMS
 * code. It also covers changing the name and password, the announcement, and signing out. Each
 * test boots a fresh client through ClientFixture.Boot. To start signed in, a test writes UserId
 * and Token into PlayerPrefs in the callback that Boot runs before the first frame. Accounts and
 * players go straight into the API server's store, and results are read back from the store, the
 * view models and GameManager.
 */
using System.Linq;
using Components.IPL.Scripts;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Hope.Tests
{
    /// <summary>
    /// Every test class in the client collection shares one ClientFixture, and so its servers.
    /// xUnit runs a collection's tests one at a time, so the static views and the engine state are
    /// never used by two tests at once.
    /// </summary>
    [Collection("client")]
    public class BootTests
    {
        readonly ClientFixture client;

        public BootTests(ClientFixture client) => this.client = client;

        [Fact]
        public void Patch_LoadsTheSettingsAndMetaTablesThenTheHomeScene()
        {
            client.Boot();
            Assert.True(视图_更新进度.PatchReady);
            // The fixture rewrote GameSettings.json in its copy of the assets to point at its own
            // API server, on a port chosen when the server started.
            Assert.StartsWith("http://127.0.0.1:", GameManager.Settings.ApiServer);
            // Four character rows, each with Skill1 set.
            Assert.Equal(4, MetaTable<CharacterObject>.ItemList.Count);
            Assert.All(MetaTable<CharacterObject>.ItemList, c => Assert.NotNull(c.Skill1));
            Assert.Equal(GameManager.Settings.HomeSceneName, SceneManager.GetActiveScene().name);
            Assert.True(视图_用户登录.Instance.View.IsVisible);
        }

        [Fact]
        public void HomeScene_LoadsTheServerListAndMyCharacters()
        {
            var (account, token) = client.Account();
            client.Api.Store.AddPlayer(new GamePlayerObject { user_id = account.Id, name = "老王", character_id = 1, server_id = 1, level = 3 });
            var last = client.Api.Store.AddPlayer(new GamePlayerObject { user_id = account.Id, name = "小李", character_id = 2, server_id = 1, level = 5 });
            // Moving 小李's time one minute later makes it the last played of the two characters.
            last.updated_at = last.updated_at.AddMinutes(1);
            client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });

            // The selected server's address is the game server's port on 127.0.0.1.
            Assert.Equal("127.0.0.1:" + client.Api.GameServerPort, 视图_服务器列表.SelectedServer.url);
            // Two characters on one server: a row each, the last played among them.
            ClientFixture.Until(() => 视图_服务器列表.Instance.ViewModelList.Count(s => s.HasPlayer) == 2);
            // The names are sorted with the ordinal comparer, so the check does not depend on the
            // order of the rows.
            Assert.Equal(new[] { "小李", "老王" }, 视图_服务器列表.Instance.ViewModelList.Select(s => s.PlayerName).Where(n => n != null).OrderBy(n => n, System.StringComparer.Ordinal));
            Assert.True(视图_公告.Instance.View.IsVisible);
        }

        [Fact]
        public void Login_WithAccountAndPassword_AndAWrongPasswordIsAnsweredWithItsMessage()
        {
            // The account's password is right1, so "wrong" must be refused.
            var (account, _) = client.Account("right1");
            client.Boot();
            var login = 视图_用户登录.Instance;
            login.Username = account.Username;
            login.Password = "wrong";
            login.点击账号登录按钮();
            ClientFixture.Until(() => TopMessageViewModel.Instance.Message == "用户名或密码错误");
            Assert.False(GameManager.IsLogin);

            // The character is added after the failed try, and it must still show up once the user
            // is signed in.
            client.Api.Store.AddPlayer(new GamePlayerObject { user_id = account.Id, name = "老王", character_id = 1, server_id = 1, level = 3 });
            login.Password = "right1";
            login.点击账号登录按钮();
            ClientFixture.Until(() => GameManager.IsLogin);
            Assert.Equal(account.Id, GameManager.UserId);
            Assert.False(login.View.IsVisible);
            // Logged in, my characters are loaded without a restart; picking the last played server leaves the home screen.
            ClientFixture.Until(() => 视图_服务器列表.Instance.ViewModelList.Any(s => s.PlayerName == "老王"));
            Assert.False(login.View.IsVisible);
            Assert.True(视图_主页默认界面.Instance.View.IsVisible);
            Assert.Equal(account.Id, 视图_主页默认界面.Instance.UserId);

            // The home screen's server button opens the picker; a pick closes it.
            Doozy.Engine.GameEventMessage.SendEvent("服务器列表");
            Assert.True(视图_服务器列表.Instance.View.IsVisible);
            视图_服务器列表.Instance.ViewModelList.First(s => s.PlayerName == "老王").ClickCommand.Execute();
            Assert.False(视图_服务器列表.Instance.View.IsVisible);
            Assert.True(视图_主页默认界面.Instance.View.IsVisible);
        }

        [Fact]
        public void QuickPlay_LogsInWithADeviceAccount()
        {
            client.Boot();
            视图_用户登录.Instance.快速游戏();
            ClientFixture.Until(() => GameManager.IsLogin);
            Assert.True(视图_用户登录.EnableFastGame);
            // Quick play created an account whose device id is the engine's device identifier.
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, client.Api.Store.Find(a => a.Id == GameManager.UserId).DeviceId);
        }

        [Fact]
        public void WechatLogin_TheAppsAnswerReachesTheHomeScenesListener_AndAnUnboundAccountIsRefused()
        {
            client.Boot();
            // The WeChat app answers the log-in through native code, to the listener by its name.
            GameObject.Find("WechatListener").GetComponent<WechatListener>().OnWxLoginResponse("wx-code");
            // The code "wx-code" belongs to no bound account, so the answer's message is shown and
            // no one is signed in.
            ClientFixture.Until(() => TopMessageViewModel.Instance.Message == "not_bound");
            Assert.False(GameManager.IsLogin);
        }

        [Fact]
        public void Register_WithPhoneAndCode()
        {
            client.Boot();
            var register = 视图_用户注册.Instance;
            register.Phone = "13800138000";
            register.点击获取验证码();
            // The API server logs the code it would text, and SmsCode takes the last word of the
            // newest such line.
            ClientFixture.Until(() => client.ApiLog.Any(l => l.StartsWith("SMS code for 13800138000")));
            Assert.Equal("验证码发送成功，请查收", TopMessageViewModel.Instance.Message);
            register.PhoneCode = client.SmsCode("13800138000");
            register.点击注册按钮();
            ClientFixture.Until(() => GameManager.IsLogin);
            Assert.Equal("13800138000", client.Api.Store.Find(a => a.Id == GameManager.UserId).Mobile);
        }
    
        [Fact]
        public void SetPassword_ChangesTheNameAndPasswordOfTheSignedInAccount()
        {
            var (account, token) = client.Account("old111");
            client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
            var view = 视图_设定密码.Instance;
            (view.Username, view.Password, view.Password1, view.Password2) = ("新名字", "old111", "new111", "new111");
            view.确认修改();
            ClientFixture.Until(() => TopMessageViewModel.Instance.Message == "恭喜更新成功");
            // The account object from the fixture is read again, so the change has to reach that
            // same object in the store.
            Assert.Equal("新名字", account.Username);
            Assert.True(client.Api.Store.CheckPassword(account, "new111"));
        }

        [Fact]
        public void Announcement_IsReadFromTheApiServer()
        {
            // The announcement is added before booting, so the first read already finds it.
            client.Api.Store.AddAnnouncement("停服维护", "今晚十点维护");
            var (account, token) = client.Account();
            client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
            ClientFixture.Until(() => 视图_公告.Instance.Content == "今晚十点维护");
            Assert.Equal("停服维护", 视图_公告.Instance.Title);
        }

        [Fact]
        public void Logout_ForgetsTheAccountAndOpensTheLogin()
        {
            var (account, token) = client.Account();
            client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
            // The login flag and the message change before this call returns, while the login view
            // may open only on a later frame, which is why the last check waits.
            视图_主页默认界面.Instance.退出登录();
            Assert.False(GameManager.IsLogin);
            Assert.Equal("成功退出", TopMessageViewModel.Instance.Message);
            ClientFixture.Until(() => 视图_用户登录.Instance.View.IsVisible);
        }
    }
}
