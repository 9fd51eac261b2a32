using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Components.IPL.Scripts;
using Doozy.Engine.Nody;
using Doozy.Engine.UI;
using Hope.Client;
using Hope.Common.Protocol;
using Hope.Example;
using Photon.MmoDemo.Server.Tools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Hope.Tests
{
    /// <summary>The HTTP and JSON:API helpers, the Sentry event, the JSON shim and the UI navigation helpers.</summary>
    [Collection("client")]
    public class LibraryTests
    {
        readonly ClientFixture client;

        public LibraryTests(ClientFixture client) => this.client = client;

        /// <summary>
        /// Routes are joined to the configured API server with a single slash, so a route must not
        /// start with one.
        /// </summary>
        string Url(string route) => GameManager.Settings.ApiServer + "/" + route;

        /// <summary>Runs a helper coroutine on a live behaviour until it ends; returns what reached the callback.</summary>
        static string Run(Func<Action<string>, IEnumerator> request)
        {
            string answer = null;
            bool done = false;
            // done is set only after the request coroutine has finished, whether or not it ever
            // called back, so Until cannot return before the callback has had its chance.
            IEnumerator Wrapped() { yield return request(s => answer = s); done = true; }
            TopMessageViewModel.Instance.StartCoroutine(Wrapped());
            ClientFixture.Until(() => done);
            return answer;
        }

        static Dictionary<string, string> Login(string username, string password) =>
            new Dictionary<string, string> { { "username", username }, { "password", password } };

        [Fact]
        public void Http_AnswersReachTheCallbackAndJsonApiDataIsUnwrapped()
        {
            var (account, token) = client.Account("right1");
            client.Boot();
            // The second argument is the prefix shown on failure. The oauth/token case below shows
            // it followed by the HTTP status, as in 出错(400).
            var servers = Run(cb => NetworkFactory.SendHttpGet("serversV3/1/1", "出错", cb));
            Assert.Equal("本地服务器", WebModelConverter.ConvertToList<ServerObject>(servers).Single().name);

            var login = Run(cb => NetworkFactory.SendHttpPost("loginV2", "出错", Login(account.Username, "right1"), cb));
            Assert.Equal(account.Id.ToString(), Newtonsoft.Json.JsonConvert.DeserializeObject<DiscuzLoginResponse>(login).data.id);

            Assert.True(NetworkFactory.SendGet(Url("userwechat"), out var user, token));
            Assert.Equal(account.Username, WebModelConverter.ConvertToSingle<DiscuzUser>(user).username);
            Assert.True(CommonTools.SendGet(Url("userwechat"), out user, token));
            Assert.True(CommonTools.SendPost(Url("loginV2"), new { data = new { attributes = Login(account.Username, "right1") } }, out login));
            Assert.Contains(account.Id.ToString(), login);
        }

        [Fact]
        public void Http_ErrorsAreShownAsTheCodeSays()
        {
            var (banned, _) = client.Account("right1");
            // The status is changed on the server-side record before booting, so the first login
            // attempt already meets a banned account.
            banned.Status = PlayerStatus.禁用;
            client.Boot();
            string Message() => TopMessageViewModel.Instance.Message;

            // Empty credentials are refused before any answer is passed on, so the callback gets
            // nothing and Run returns null.
            Assert.Null(Run(cb => NetworkFactory.SendHttpPost("loginV2", "出错", Login("", ""), cb)));
            Assert.Equal("请输入用户名和密码", Message());
            Run(cb => NetworkFactory.SendHttpPost("loginV2", "出错", Login(banned.Username, "right1"), cb));
            Assert.Equal("账号被禁用", Message());
            Run(cb => NetworkFactory.SendHttpPost("loginV2", "出错", Login(banned.Username, "wrong"), cb));
            Assert.Equal("用户名或密码错误", Message());
            // For these errors the text shown comes from the server's error code, not from the
            // prefix.
            Run(cb => NetworkFactory.SendHttpGet("nope", "出错", cb));
            Assert.Equal("not_found", Message());
            Run(cb => NetworkFactory.SendHttpPost("oauth/token", "出错", Login("a", "b"), cb));
            Assert.StartsWith("出错(400)", Message());

            // Without a token NetworkFactory.SendGet returns the server's error code as content.
            // CommonTools.SendGet below reports the same failure as an empty string.
            Assert.False(NetworkFactory.SendGet(Url("userwechat"), out var content));
            Assert.Equal("unauthenticated", content);
            // No HTTP reply at all (nothing listens there): a failure, not an exception.
            Assert.False(NetworkFactory.SendGet("http://127.0.0.1:1/x", out content));
            Assert.Equal("HTTP请求失败", content);
            Assert.False(CommonTools.SendGet(Url("userwechat"), out content));
            Assert.Equal("", content);
            Assert.False(CommonTools.SendPost(Url("loginV2"), new { data = new { attributes = Login(banned.Username, "wrong") } }, out content));
            Assert.Equal("HTTP请求出错:Unauthorized", content);
            // An errors-only body still yields an object rather than null.
            Assert.NotNull(WebModelConverter.ConvertToSingle<DiscuzUser>("{\"errors\":[]}"));
            // A JSON null yields an empty list, so callers can iterate without a null check.
            Assert.Empty(WebModelConverter.ConvertToList<ServerObject>("null"));
        }

        [Fact]
        public void Sentry_AnExceptionEventCarriesTheLastBreadcrumbsAndThePlayer()
        {
            var (account, token) = client.Account();
            client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
            TaptapManager.IsChinaVerify = true;
            视图_主页默认界面.Instance.EnterGame();
            ClientFixture.Until(() => Level3_IPL.Instance != null && Level3_IPL.Instance.Ready);

            // The array fills the whole ring, so every slot holds a breadcrumb whose message
            // carries its index.
            var ring = Enumerable.Range(0, Sentry.Breadcrumb.MaxBreadcrumbs).Select(i => new Sentry.Breadcrumb("t" + i, "m" + i)).ToArray();
            // Index 3 is where the ring writes next, so the last five written start two slots
            // before it and wrap past the end. Index 3 − 5 = −2 becomes 98, giving m98, m99, m0,
            // m1, m2.
            var crumbs = Sentry.Breadcrumb.CombineBreadcrumbs(ring, 3, 5);
            Assert.Equal(new[] { "m98", "m99", "m0", "m1", "m2" }, crumbs.Select(c => c.message));

            var frames = new List<Sentry.StackTraceSpec> { new Sentry.StackTraceSpec { filename = "a.cs", function = "F", lineno = 3 } };
            var e = new Sentry.SentryExceptionEvent("NullReferenceException", "boom", crumbs, frames);
            Assert.Equal("NullReferenceException", e.message);
            // The event keeps the given breadcrumb and frame lists by reference; Same fails on a
            // copy.
            Assert.Same(crumbs, e.breadcrumbs);
            Assert.Equal("boom", e.exception.values.Single().value);
            Assert.Same(frames, e.exception.values.Single().frames);

            var user = new Sentry.User();
            Assert.Equal("Hero", user.PlayerName);
            Assert.Equal(account.Id, user.UserId);
            Assert.Equal(HeroManager.Id.ToString(), user.Id);
            Assert.Equal(视图_服务器列表.SelectedServer.name, user.ServerName);
        }

        [Fact]
        public void GraphNodeLoader_SwitchesNodesAndSendsOtherGraphsHomeUnlessTheTargetIsDock()
        {
            var (account, token) = client.Account();
            client.Boot(() => { PlayerPrefs.SetInt("UserId", account.Id); PlayerPrefs.SetString("Token", token); });
            // Each helper graph starts on "default", which is the node the resets below return it
            // to.
            var other = Host.Graph("其他", ("default", new UIView[0]), ("充值", new UIView[0]));
            var dock = Host.Graph("Dock", ("default", new UIView[0]), ("背包", new UIView[0]));
            EngineHost.RunFrame();
            GraphController Level1() => GraphController.Database.First(g => g.ControllerName == "Level1");

            GraphNodeLoader.LoadNode("其他", "充值");
            Assert.Equal("充值", other.Graph.ActiveNode.Name);
            // Loading a node in one graph leaves Level1 where it was.
            Assert.Equal("default", Level1().Graph.ActiveNode.Name);

            // The NoReset variant must leave 其他 on 充值, unlike the plain LoadNode used by the
            // button below.
            GraphNodeLoader.LoadNodeNoReset("Level1", "服务器列表");
            Assert.Equal("充值", other.Graph.ActiveNode.Name);
            Assert.True(视图_服务器列表.Instance.View.IsVisible);

            // A target graph of Dock sends no other graph home, so 其他 and Level1 keep their nodes.
            GraphNodeLoader.LoadNode("Dock", "背包");
            Assert.Equal("背包", dock.Graph.ActiveNode.Name);
            Assert.Equal("充值", other.Graph.ActiveNode.Name);
            Assert.Equal("服务器列表", Level1().Graph.ActiveNode.Name);

            var button = new GameObject("button").AddComponent<Button>();
            var loader = button.gameObject.AddComponent<GraphNodeLoader>();
            loader.ControllerName = "Level1";
            loader.NodeName = "用户登录";
            // A plain load into Level1 sends both other graphs back to "default".
            button.onClick.Invoke();
            Assert.Equal("用户登录", Level1().Graph.ActiveNode.Name);
            Assert.Equal("default", other.Graph.ActiveNode.Name);
            Assert.Equal("default", dock.Graph.ActiveNode.Name);
        }

        [Fact]
        public void UiViewLoaderAndPanelTab_ShowTheViewAndSwitchPages()
        {
            client.Boot();
            var button = new GameObject("button").AddComponent<Button>();
            var loader = button.gameObject.AddComponent<UiViewLoader>();
            loader.CategoryName = "Level1";
            loader.ViewName = "视图_公告";
            button.onClick.Invoke();
            Assert.True(视图_公告.Instance.View.IsVisible);

            var tab = Host.Object<PanelTab>();
            PanelTab.Page Page(string name)
            {
                var btn = new GameObject(name).AddComponent<Button>();
                btn.transform.SetParent(tab.transform);
                return new PanelTab.Page { PageName = name, Btn = btn, ItemList = new List<GameObject> { new GameObject(name + " content") } };
            }
            // The pages are added before the first frame, so the tab's setup sees both and opens
            // the first.
            tab.Pages.Add(Page("装备"));
            tab.Pages.Add(Page("宝石"));
            PanelTab.Page changed = null;
            tab.OnPageChanged = p => changed = p;
            EngineHost.RunFrame();
            Assert.Equal("装备", tab.TitleText.text);
            // The open page's button is disabled, and every other page's content is hidden.
            Assert.False(tab.Pages[0].Btn.interactable);
            Assert.False(tab.Pages[1].ItemList[0].activeSelf);

            tab.Pages[1].Btn.onClick.Invoke();
            Assert.Same(tab.Pages[1], changed);
            Assert.True(tab.Pages[1].ItemList[0].activeSelf);
            Assert.False(tab.Pages[0].ItemList[0].activeSelf);
            Assert.True(tab.Pages[0].Btn.interactable);
        }

        [Fact]
        public void UmengJson_ParsesObjectsAndArrays()
        {
            var node = Umeng.JSON.Parse("{\"a\":{\"b\":[1,\"x\"]}}");
            Assert.Equal("x", node["a"]["b"][1].Value);
            // A missing key and an index past the array's end both give null, not an exception.
            Assert.Null(node["missing"]);
            Assert.Null(node["a"]["b"][5]);
        }
    }
}
