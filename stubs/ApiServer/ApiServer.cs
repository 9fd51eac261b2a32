// Stand-in for the web API server (GameSettings.ApiServer): answers the client's HTTP routes from its own Store, on 127.0.0.1.
//
// Run: dotnet run --project stubs/ApiServer -- <port> <gameServerPort> [store.json]   (port 0 takes a free one)
// Client routes (POST bodies are {"data":{"attributes":{...}}}; Bearer = header "Authorization: Bearer <access_token>"):
//   POST loginV2 {username,password}                 GET fast/create?deviceId=&channel=&version=&os=
//   POST sms/send {mobile,type}  (prints the code)     POST sms/verify {mobile,code,register,type,register_reason}
//   POST account/update (form username,password,password1,password2)  (Bearer)
//     these five answer a login: {"data":{"type":"token","id":"<user id>","attributes":{token_type,expires_in,access_token,refresh_token}}}
//   GET userwechat (Bearer)  {"data":{"type":"users","id":n,"attributes":DiscuzUser}}
//   GET playersV2 (Bearer)   {"data":[{"type":"players","id":n,"attributes":GamePlayerObject}]}
//   GET serversV3/{ChannelType}/{PublishType}  {"data":[{"type":"servers","id":n,"attributes":ServerObject}]}
//   GET announcementV2, announcementV3  {title,content}
//   POST oauth/token (form grant_type=password,username,password) TokenObject;  GET api/user (Bearer) {id,name,nickname,...}
//   GET oauth/wechat/user, oauth/taptap/user[/bind]: third-party sign-in is not rebuilt, always 401 not_bound
//   GET toutiao/firstopen, toutiao/firstlogin: ok, nothing recorded.  GET wechat/qr/ticket: 503 wechat_unavailable
// Errors: {"errors":[{"status":n,"code":"login_failed|ban_user|unauthenticated|..."}]}, or 422 {"errors":[{"status":422,"code":"...","detail":["message"]}]}
// Not a client route: POST stub/players GamePlayerObject JSON (user_id, name, character_id, server_id, level) adds a
// character to an account, as the game server stand-in or a test does; in process, Store.AddPlayer does the same.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Hope.Common.Code;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Hope.Stubs.ApiServer
{
    public class ApiServer : IDisposable {
        public readonly Store Store;
        public string GameServerHost = "127.0.0.1";
        public int GameServerPort;
        public Action<string> Log = Console.WriteLine;
        readonly DateTime openAt = DateTime.Now;
        HttpListener listener;

        public ApiServer(int gameServerPort, string storeFile = null) {
            GameServerPort = gameServerPort;
            Store = Store.Load(storeFile);
        }

        /// <summary>Port 0 takes a free port. Returns the port listened on.</summary>
        public int Start(int port) {
            if (port == 0) {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(Accept);
            return port;
        }

        public void Stop() {
            if (listener != null && listener.IsListening) listener.Stop();
        }

        public void Dispose() => Stop();

        async Task Accept() {
            while (listener.IsListening) {
                HttpListenerContext context;
                try {
                    context = await listener.GetContextAsync();
                } catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        record Answer(int Status, string Body, string ContentType = "application/json");

        void Handle(HttpListenerContext context) {
            var request = context.Request;
            Answer answer;
            try {
                answer = Route(request.HttpMethod, request.Url.AbsolutePath.Trim('/'), request);
            } catch (Exception e) {
                Log($"{request.HttpMethod} {request.Url.AbsolutePath} failed: {e}");
                answer = Error(500, "server_error");
            }
            var bytes = Encoding.UTF8.GetBytes(answer.Body);
            context.Response.StatusCode = answer.Status;
            context.Response.ContentType = answer.ContentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        Answer Route(string method, string path, HttpListenerRequest request) {
            var query = request.QueryString;
            switch (method + " " + path) {
                case "POST loginV2": return LoginV2(Attributes(request));
                case "GET fast/create": return FastCreate(query["deviceId"]);
                case "POST sms/send": return SmsSend(Attributes(request));
                case "POST sms/verify": return SmsVerify(Attributes(request));
                case "POST account/update": return WithAccount(request, a => AccountUpdate(a, HttpUtility.ParseQueryString(Body(request))));
                case "GET userwechat": return WithAccount(request, UserWechat);
                case "GET playersV2": return WithAccount(request, a => Json(200, List("players", Store.PlayersOf(a.Id), p => p.id)));
                case "GET announcementV2":
                case "GET announcementV3":
                    var announcement = Store.LatestAnnouncement();
                    return announcement == null ? Error(404, "no_announcement") : Json(200, announcement);
                case "POST oauth/token": return OAuthToken(HttpUtility.ParseQueryString(Body(request)));
                case "GET api/user": return WithAccount(request, ApiUser);
                case "GET oauth/wechat/user":
                case "GET oauth/taptap/user":
                case "GET oauth/taptap/user/bind":
                    return Error(401, "not_bound");
                case "GET toutiao/firstopen":
                case "GET toutiao/firstlogin":
                    return Json(200, new { });
                case "GET wechat/qr/ticket": return Error(503, "wechat_unavailable");
                case "POST stub/players": return AddPlayer(JsonConvert.DeserializeObject<GamePlayerObject>(Body(request)));
            }
            var parts = path.Split('/');
            if (method == "GET" && parts.Length == 3 && parts[0] == "serversV3"
                && byte.TryParse(parts[1], out _) && byte.TryParse(parts[2], out byte publishType)) {
                return Json(200, List("servers", new[] { Server((PublishType)publishType) }, s => s.id));
            }
            Log($"no route for {method} /{path}");
            return Error(404, "not_found");
        }

        Answer LoginV2(Dictionary<string, string> attributes) {
            var username = Get(attributes, "username");
            var password = Get(attributes, "password");
            if (username == "" || password == "") return Invalid("validation_error", "请输入用户名和密码");
            var account = Store.Find(a => a.Username == username);
            if (account == null || !Store.CheckPassword(account, password)) return Error(401, "login_failed");
            return Login(account);
        }

        /// <summary>One anonymous account per device: quick play on the same device signs in to it again.</summary>
        Answer FastCreate(string deviceId) {
            if (string.IsNullOrEmpty(deviceId)) return Invalid("validation_error", "缺少设备标识");
            return Login(Store.Find(a => a.DeviceId == deviceId) ?? Store.CreateAccount(null, "游客", deviceId: deviceId));
        }

        Answer SmsSend(Dictionary<string, string> attributes) {
            var mobile = Get(attributes, "mobile");
            if (!Regex.IsMatch(mobile, @"^\d{11}$")) return Invalid("validation_error", "请输入正确的手机号码");
            Log($"SMS code for {mobile}: {Store.NewSmsCode(mobile)}");
            return Json(200, new { });
        }

        /// <summary>Signs in the account with this number; with register=1 a new number gets a new account.</summary>
        Answer SmsVerify(Dictionary<string, string> attributes) {
            var mobile = Get(attributes, "mobile");
            if (!Store.UseSmsCode(mobile, Get(attributes, "code"))) return Invalid("sms_verify_error", "验证码错误或已过期");
            var account = Store.Find(a => a.Mobile == mobile);
            if (account == null) {
                if (Get(attributes, "register") != "1") return Invalid("not_registered", "该手机号尚未注册");
                account = Store.CreateAccount(null, "用户", mobile: mobile);
            }
            return Login(account);
        }

        /// <summary>Sets the username and the password (password1, confirmed by password2); an account that has a
        /// password must give it as password.</summary>
        Answer AccountUpdate(Account account, System.Collections.Specialized.NameValueCollection query) {
            var username = query["username"] ?? "";
            if (username == "") return Invalid("validation_error", "用户名不能为空");
            if (Store.Find(a => a.Username == username && a.Id != account.Id) != null) return Invalid("validation_error", "用户名已被占用");
            if (account.HasPassword && !Store.CheckPassword(account, query["password"])) return Invalid("validation_error", "原密码错误");
            var password1 = query["password1"] ?? "";
            if (password1 == "") return Invalid("validation_error", "新密码不能为空");
            if (password1 != query["password2"]) return Invalid("validation_error", "两次输入的密码不一致");
            lock (Store) {
                if (account.Username != username) {
                    account.Username = username;
                    account.NameChangedAmount++;
                }
                Store.SetPassword(account, password1);
            }
            return Login(account);
        }

        Answer UserWechat(Account account) => Json(200, new SingleJsonData<DiscuzUser> {
            data = new JsonItem<DiscuzUser> {
                type = "users", id = account.Id,
                attributes = new DiscuzUser {
                    id = account.Id, username = account.Username, avatarUrl = "", mobile_ready = account.Mobile != null,
                    game_manager = account.GameManager, game_tester = account.GameTester, status = account.Status,
                    has_password = account.HasPassword, name_changed_amount = account.NameChangedAmount,
                },
            },
        });

        Answer OAuthToken(System.Collections.Specialized.NameValueCollection form) {
            if (form["grant_type"] != "password") return Json(400, new { error = "unsupported_grant_type" });
            var account = Store.Find(a => a.Username == form["username"]);
            if (account == null || !Store.CheckPassword(account, form["password"])) return Json(401, new { error = "invalid_grant" });
            if (account.Status == PlayerStatus.禁用) return Error(403, "ban_user");
            var token = Store.IssueToken(account);
            return Json(200, new TokenObject {
                token_type = "Bearer", expires_in = ((int)Store.TokenLifetime.TotalSeconds).ToString(),
                access_token = token.AccessToken, refresh_token = token.RefreshToken,
            });
        }

        Answer ApiUser(Account account) => Json(200, new {
            id = account.Id, name = account.Username, email = (string)null, email_verified_at = (string)null,
            created_at = account.CreatedAt.ToString("s"), updated_at = account.CreatedAt.ToString("s"),
            nickname = account.Username, headimgurl = "",
        });

        Answer AddPlayer(GamePlayerObject player) {
            if (player == null || string.IsNullOrEmpty(player.name)) return Invalid("validation_error", "name is required");
            if (player.server_id == 0) player.server_id = 1;
            return Store.AddPlayer(player) is GamePlayerObject added ? Json(201, added) : Invalid("validation_error", "no account " + player.user_id);
        }

        /// <summary>The one server: the game server stand-in, listed for whatever publish type is asked.</summary>
        ServerObject Server(PublishType publishType) => new ServerObject {
            id = 1, name = "本地服务器", status = 0, recommend = true, category = "本地", server_ip = GameServerHost,
            server_port = GameServerPort, open_at = openAt, is_open = true, order = 2, type = publishType,
        };

        Answer Login(Account account) {
            if (account.Status == PlayerStatus.禁用) return Error(403, "ban_user");
            var token = Store.IssueToken(account);
            return Json(200, new DiscuzLoginResponse {
                data = new DiscuzLoginResponse.Data {
                    type = "token", id = account.Id.ToString(),
                    attributes = new DiscuzLoginResponse.Attribute {
                        token_type = "Bearer", expires_in = ((int)Store.TokenLifetime.TotalSeconds).ToString(),
                        access_token = token.AccessToken, refresh_token = token.RefreshToken,
                    },
                },
            });
        }

        /// <summary>Runs the route for the account behind the Bearer token: 401 unauthenticated without one, 403 ban_user if banned.</summary>
        Answer WithAccount(HttpListenerRequest request, Func<Account, Answer> route) {
            var header = request.Headers["Authorization"] ?? "";
            var account = header.StartsWith("Bearer ") ? Store.AccountOfToken(header.Substring(7).Trim()) : null;
            if (account == null) return Error(401, "unauthenticated");
            if (account.Status == PlayerStatus.禁用) return Error(403, "ban_user");
            return route(account);
        }

        static ListJsonData<T> List<T>(string type, IEnumerable<T> items, Func<T, int> id) =>
            new ListJsonData<T> { data = items.Select(i => new JsonItem<T> { type = type, id = id(i), attributes = i }).ToArray() };

        static string Body(HttpListenerRequest request) {
            using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
            return reader.ReadToEnd();
        }

        /// <summary>data.attributes of a JSON body as strings; empty when the body has none.</summary>
        static Dictionary<string, string> Attributes(HttpListenerRequest request) {
            try {
                return (JObject.Parse(Body(request))["data"]?["attributes"] as JObject)?.ToObject<Dictionary<string, string>>()
                    ?? new Dictionary<string, string>();
            } catch (JsonException) {
                return new Dictionary<string, string>();
            }
        }

        static string Get(Dictionary<string, string> attributes, string key) =>
            attributes.TryGetValue(key, out var value) && value != null ? value : "";

        static Answer Json(int status, object body) => new Answer(status, JsonConvert.SerializeObject(body));

        static Answer Error(int status, string code) => Json(status, new HttpErrorResponse {
            errors = new[] { new HttpErrorResponse.Error { status = status, code = code } },
        });

        /// <summary>A 422: the client shows each detail line.</summary>
        static Answer Invalid(string code, string detail) => Json(422, new Error422Response {
            errors = new[] { new Error422 { status = 422, code = code, detail = new[] { detail } } },
        });

        public static void Main(string[] args) {
            if (args.Length < 2 || !int.TryParse(args[0], out int port) || !int.TryParse(args[1], out int gameServerPort)) {
                Console.Error.WriteLine("usage: ApiServer <port> <gameServerPort> [store.json]");
                Environment.Exit(2);
                return;
            }
            var server = new ApiServer(gameServerPort, args.Length > 2 ? args[2] : null);
            Console.WriteLine($"web API server stand-in on http://127.0.0.1:{server.Start(port)}/, game server 127.0.0.1:{gameServerPort}");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
            server.Stop();
        }
    }
}
