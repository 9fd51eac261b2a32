// Stand-in for the TapTap SDK: login, moment, TapDB, achievements and bootstrap for a player who is not signed in to TapTap
// (only a test may sign its own user in, TDSUser.SignedIn).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LeanCloud.Storage;
using TapTap.Common;

namespace TapTap.Login
{
    public class AccessToken
    {
        public string kid, accessToken, tokenType, macKey, macAlgorithm;
    }

    public class Profile
    {
        public string name, avatar, openid, unionid;
    }

    public static class TapLogin
    {
        // Error code the SDK gives when the login is not completed by the player.
        public const int LoginCanceled = 80002;

        public static string ClientId { get; private set; }

        public static void Init(string clientId) => ClientId = clientId;

        // Nobody can sign in to TapTap here: the login ends as cancelled.
        public static Task<AccessToken> Login() => Task.FromException<AccessToken>(new TapException(LoginCanceled, "login canceled"));

        public static Task<Profile> FetchProfile() => TapTap.Bootstrap.TDSUser.SignedIn == null
            ? Task.FromException<Profile>(new TapException(LoginCanceled, "not logged in"))
            : Task.FromResult(new Profile { name = (string)TapTap.Bootstrap.TDSUser.SignedIn["nickname"], unionid = TapTap.Bootstrap.TDSUser.SignedIn.Username });

        public static AccessToken GetAccessToken() => null;

        public static void Logout() { }
    }
}

namespace TapTap.Moment
{
    public enum Orientation { DEFAULT = -1, PORTRAIT = 0, LANDSCAPE = 1 }

    public static class TapMomentConstants
    {
        public static string TapMomentPageShortCut = "tap://moment/scene/";
        public static string TapMomentPageShortCutKey = "scene_id";
    }

    public static class TapMoment
    {
        // Code of the answer to FetchNotification; its message is the unread count.
        public const int NotificationCode = 20000;

        private static Action<int, string> _callback;

        public static string ClientId { get; private set; }

        public static void Init(string clientId) => ClientId = clientId;

        public static void SetCallback(Action<int, string> callback) => _callback = callback;

        // Nothing is shown; without a TapTap account there is never an unread moment.
        public static void Open(Orientation orientation) { }

        public static void DirectlyOpen(Orientation orientation, string page, Dictionary<string, object> extras) { }

        // The moments a signed-in player published: their images and text.
        public static readonly List<(string[] Images, string Content)> Published = new List<(string[] Images, string Content)>();

        public static void Publish(Orientation orientation, string[] imagePaths, string content)
        {
            if (TapTap.Bootstrap.TDSUser.SignedIn != null) Published.Add((imagePaths, content));
        }

        public static void Close() { }

        public static void Close(string title, string content) { }

        public static void FetchNotification() => _callback?.Invoke(NotificationCode, "0");
    }

    namespace Internal
    {
        public static class MomentInternal { }
    }
}

namespace TapTap.TapDB
{
    // Keeps what the game reports; nothing is sent anywhere.
    public static class TapDB
    {
        public static string ClientId, Channel, GameVersion, User, Name, Server;
        public static int Level;
        public static bool AdvertiserIDCollection;

        public static void Init(string clientId, string channel, string gameVersion, bool isCN)
        {
            ClientId = clientId;
            Channel = channel;
            GameVersion = gameVersion;
        }

        public static void AdvertiserIDCollectionEnabled(bool enable) => AdvertiserIDCollection = enable;

        public static void SetUser(string userId) => User = userId;

        public static void SetName(string name) => Name = name;

        public static void SetLevel(int level) => Level = level;

        public static void SetServer(string server) => Server = server;
    }
}

namespace TapTap.Achievement
{
    public class TapAchievementBean
    {
        public string achievementId, displayId;
    }

    public interface IAchievementCallback
    {
        void OnAchievementSDKInitSuccess();

        void OnAchievementSDKInitFail(TapError errorCode);

        void OnAchievementStatusUpdate(TapAchievementBean bean, TapError errorCode);
    }

    public static class TapAchievement
    {
        private static IAchievementCallback _callback;

        public static bool ShowToast { get; private set; }

        public static void RegisterCallback(IAchievementCallback callback) => _callback = callback;

        // Achievements need a TapTap account, which the player does not have.
        public static void InitData() => _callback?.OnAchievementSDKInitFail(new TapError(TapTap.Login.TapLogin.LoginCanceled, "not logged in"));

        public static void SetShowToast(bool show) => ShowToast = show;

        public static void ShowAchievementPage() { }

        public static void Reach(string displayId) => _callback?.OnAchievementStatusUpdate(null, new TapError(TapTap.Login.TapLogin.LoginCanceled, "not logged in"));
    }
}

namespace TapTap.Bootstrap
{
    public static class TapBootstrap
    {
        public static TapConfig Config { get; private set; }

        public static void Init(TapConfig config) => Config = config;
    }

    public class TDSUser : LCUser
    {
        // Nobody is signed in unless a test signs its own user in; signing in from the game ends as cancelled.
        public static TDSUser SignedIn;

        public static Task<TDSUser> GetCurrent() => Task.FromResult(SignedIn);

        public static Task<TDSUser> LoginWithTapTap() => Task.FromException<TDSUser>(new TapException(TapTap.Login.TapLogin.LoginCanceled, "login canceled"));

        public static Task Logout()
        {
            SignedIn = null;
            return Task.CompletedTask;
        }
    }

    namespace Internal
    {
        public static class BootstrapInternal { }
    }
}
