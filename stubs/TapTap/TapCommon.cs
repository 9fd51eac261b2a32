// Stand-in for the TapTap SDK: the player is not signed in to TapTap and the TapTap app is not installed.
using System;
using System.Threading.Tasks;

namespace TapTap.Common
{
    public enum RegionType { CN, IO }

    public class TapException : Exception
    {
        public TapException(int code, string message) : base(message)
        {
            this.code = code;
            this.message = message;
        }

        public int code { get; set; }

        public string message { get; set; }
    }

    public class TapError
    {
        public TapError(int code, string errorDescription)
        {
            this.code = code;
            this.errorDescription = errorDescription;
        }

        public int code;

        public string errorDescription;

        public override string ToString() => code + ": " + errorDescription;
    }

    public class TapConfig
    {
        public string ClientID, ClientToken, ServerURL, DBChannel, DBGameVersion;
        public RegionType RegionType;
        public bool DBEnable, DBAdvertiserIDCollection;

        public class Builder
        {
            private readonly TapConfig _config = new TapConfig();

            public Builder ClientID(string clientId) { _config.ClientID = clientId; return this; }

            public Builder ClientToken(string clientToken) { _config.ClientToken = clientToken; return this; }

            public Builder ServerURL(string serverUrl) { _config.ServerURL = serverUrl; return this; }

            public Builder RegionType(RegionType regionType) { _config.RegionType = regionType; return this; }

            public Builder TapDBConfig(bool enable, string channel, string gameVersion, bool advertiserIdCollection)
            {
                _config.DBEnable = enable;
                _config.DBChannel = channel;
                _config.DBGameVersion = gameVersion;
                _config.DBAdvertiserIDCollection = advertiserIdCollection;
                return this;
            }

            public TapConfig ConfigBuilder() => _config;
        }
    }

    public static class TapCommon
    {
        // The TapTap app is not installed, so neither page can be opened there.
        public static Task<bool> UpdateGameAndFailToWebInTapTap(string appId, string webUrl) => Task.FromResult(false);

        public static void OpenReviewInTapTap(string appId, Action<bool> callback) => callback?.Invoke(false);
    }
}
