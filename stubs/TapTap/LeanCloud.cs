// Stand-in for LeanCloud storage: objects, queries and leaderboards kept in this process's memory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace LeanCloud
{
    public static class LCCloud
    {
        public static bool IsProduction { get; set; }
    }

    public class LCException : Exception
    {
        public LCException(int code, string message) : base(message) { Code = code; }

        public int Code { get; }
    }
}

namespace LeanCloud.Storage
{
    public class LCObject
    {
        // Saved objects by class name, the in-memory store that queries read.
        internal static readonly Dictionary<string, List<LCObject>> Store = new Dictionary<string, List<LCObject>>();

        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        public LCObject(string className) { ClassName = className; }

        public string ClassName { get; }

        public object this[string key]
        {
            get => _data.TryGetValue(key, out object value) ? value : null;
            set => _data[key] = value;
        }

        public Task<LCObject> Save()
        {
            lock (Store)
            {
                if (!Store.TryGetValue(ClassName, out List<LCObject> list)) Store[ClassName] = list = new List<LCObject>();
                if (!list.Contains(this)) list.Add(this);
            }
            return Task.FromResult(this);
        }
    }

    public class LCUser : LCObject
    {
        public LCUser() : base("_User") { }

        public string Username { get => (string)this["username"]; set => this["username"] = value; }
    }

    public class LCQuery
    {
        protected readonly Dictionary<string, object> Conditions = new Dictionary<string, object>();

        public LCQuery(string className) { ClassName = className; }

        public string ClassName { get; }
    }

    public class LCQuery<T> : LCQuery where T : LCObject
    {
        public LCQuery(string className) : base(className) { }

        public LCQuery<T> WhereEqualTo(string key, object value)
        {
            Conditions[key] = value;
            return this;
        }

        public Task<T> First()
        {
            lock (LCObject.Store)
            {
                LCObject.Store.TryGetValue(ClassName, out List<LCObject> list);
                T found = list?.OfType<T>().FirstOrDefault(o => Conditions.All(c => Equals(o[c.Key], c.Value)));
                return Task.FromResult(found);
            }
        }
    }

    public class LCRanking
    {
        public int Rank { get; set; }

        public LCUser User { get; set; }

        public string StatisticName { get; set; }

        public double Value { get; set; }
    }

    public class LCLeaderboard
    {
        // Statistic name -> each user's value.
        private static readonly Dictionary<string, Dictionary<LCUser, double>> Boards = new Dictionary<string, Dictionary<LCUser, double>>();

        private LCLeaderboard(string statisticName) { StatisticName = statisticName; }

        public string StatisticName { get; }

        public static LCLeaderboard CreateWithoutData(string statisticName, string memberType) => new LCLeaderboard(statisticName);

        // Without overwrite a value replaces the stored one only when it is better (higher).
        public static Task UpdateStatistics(LCUser user, Dictionary<string, double> statistics, bool overwrite)
        {
            if (user == null) return Task.FromException(new LCException(211, "Could not find user."));
            lock (Boards)
            {
                foreach (KeyValuePair<string, double> s in statistics)
                {
                    if (!Boards.TryGetValue(s.Key, out Dictionary<LCUser, double> board)) Boards[s.Key] = board = new Dictionary<LCUser, double>();
                    if (overwrite || !board.TryGetValue(user, out double old) || s.Value > old) board[user] = s.Value;
                }
            }
            return Task.CompletedTask;
        }

        // Highest value first, ranks from 0; with a user on the board the page is centred on that user.
        public Task<ReadOnlyCollection<LCRanking>> GetResults(LCUser aroundUser, int version, int skip, int limit,
            List<string> selectUserKeys, List<string> includeStatistics, string aroundObjectId)
        {
            // version, selectUserKeys, includeStatistics and aroundObjectId are ignored, and so is
            // skip once aroundUser is on the board; LeanCloud uses them to pick the board version
            // and the user fields and statistics returned.
            lock (Boards)
            {
                Boards.TryGetValue(StatisticName, out Dictionary<LCUser, double> board);
                List<LCRanking> all = (board ?? new Dictionary<LCUser, double>()).OrderByDescending(p => p.Value)
                    .Select((p, i) => new LCRanking { Rank = i, User = p.Key, StatisticName = StatisticName, Value = p.Value }).ToList();
                int mine = aroundUser == null ? -1 : all.FindIndex(r => r.User == aroundUser);
                int start = mine < 0 ? skip : Math.Max(0, mine - limit / 2);
                return Task.FromResult(new ReadOnlyCollection<LCRanking>(all.Skip(start).Take(limit).ToList()));
            }
        }
    }
}
