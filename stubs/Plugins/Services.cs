// Stand-ins for services the client calls: the ad SDK's script (draws nothing, every ad is watched to its end),
// the base types of Sentry's lite SDK, and Umeng's JSON node (parsed by Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class Singeton<T> where T : class, new()
{
    private static T _instance;

    public static T Instance => _instance ??= new T();
}

// Loading an ad succeeds at once and showing a rewarded ad plays it to its end; the host hears of both through the events.
public class AdFunctionScriptOld : Singeton<AdFunctionScriptOld>
{
    public static event Action AdLoaded;

    // The reward id of each rewarded ad watched to its end.
    public static event Action<string> RewardAdWatched;

    public int LoadedCount { get; private set; }

    public int WatchedCount { get; private set; }

    public void LoadExpressRewardAdH() => Load();

    public void LoadExpressRewardAdV() => Load();

    private void Load()
    {
        LoadedCount++;
        AdLoaded?.Invoke();
    }

    public void ShowRewardAd()
    {
        WatchedCount++;
        RewardAdWatched?.Invoke(Guid.NewGuid().ToString("N"));
    }
}

namespace Sentry
{
    [Serializable]
    public class SentryEvent
    {
        public string event_id = Guid.NewGuid().ToString("N");

        public string timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss");

        public string level = "error";

        public string platform = "csharp";

        public string message;

        public IList breadcrumbs;

        public SentryEvent(string message, IList breadcrumbs)
        {
            this.message = message;
            this.breadcrumbs = breadcrumbs;
        }
    }

    [Serializable]
    public class ExceptionSpec
    {
        public string type;

        public string value;

        public List<StackTraceSpec> frames;

        public ExceptionSpec(string type, string value, List<StackTraceSpec> frames)
        {
            this.type = type;
            this.value = value;
            this.frames = frames;
        }
    }

    [Serializable]
    public class StackTraceSpec
    {
        public string filename;

        public string function;

        public int lineno;
    }
}

namespace Umeng
{
    // A parsed JSON value: objects and arrays are indexed, Value is the text of a plain value.
    public class JSONNode
    {
        private readonly JToken _token;

        private JSONNode(JToken token) { _token = token; }

        public static JSONNode Parse(string aJSON) => new JSONNode(JToken.Parse(aJSON));

        public JSONNode this[string aKey] => _token is JObject o && o.TryGetValue(aKey, out JToken t) ? new JSONNode(t) : null;

        public JSONNode this[int aIndex] => _token is JArray a && aIndex >= 0 && aIndex < a.Count ? new JSONNode(a[aIndex]) : null;

        public int Count => _token is JContainer c ? c.Count : 0;

        public string Value => _token is JValue v ? Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture) : _token.ToString(Newtonsoft.Json.Formatting.None);

        public override string ToString() => _token.ToString(Newtonsoft.Json.Formatting.None);
    }
}
