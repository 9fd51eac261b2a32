// Stand-in for the anti-addiction kit: every player is a verified adult who may play now.
using System;

namespace Plugins.AntiAddictionUIKit
{
    public class AntiAddictionCallbackData
    {
        public int code;

        public string extras;
    }

    public static class AntiAddictionUIKit
    {
        // Code of a verified player inside the allowed play time.
        public const int LoginSuccess = 500;

        private static Action<AntiAddictionCallbackData> _callback;

        public static bool InGame { get; private set; }

        public static void Init(string clientId, bool useTimeLimit, bool usePaymentLimit, bool showSwitchAccount,
            Action<AntiAddictionCallbackData> callback, Action<Exception> onError)
        {
            _callback = callback;
        }

        public static void Startup(bool useTapLogin, string userIdentifier, string accessToken)
            => _callback?.Invoke(new AntiAddictionCallbackData { code = LoginSuccess, extras = "" });

        public static void EnterGame() => InGame = true;

        public static void LeaveGame() => InGame = false;

        public static void Logout() => InGame = false;
    }
}
