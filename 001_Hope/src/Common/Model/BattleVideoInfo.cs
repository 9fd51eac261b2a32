/*
 * Groups battle video data by round. Separately, BattleInfo holds a player's battle statistics,
 * rank and reward-received state.
 */
using Hope.Common.Code;
using Hope.Common.Protocol;
using System;
using System.Collections.Generic;

namespace Hope.Common.Model
{
    [Serializable]
    public class BattleVideoInfo
    {
        /// <summary>
        /// Holds one entry per recorded round and starts empty.
        /// </summary>
        public List<BattleRoundVideoInfo> Records = new List<BattleRoundVideoInfo>();
    }

    [Serializable]
    public class BattleRoundVideoInfo
    {
        public short Round;

        /// <summary>
        /// Snapshots and Videos are separate per-round lists of byte-keyed dictionaries. Both start
        /// empty, so callers can add to them without a null check.
        /// </summary>
        public List<Dictionary<byte, object>> Snapshots = new List<Dictionary<byte, object>>();

        public List<Dictionary<byte, object>> Videos = new List<Dictionary<byte, object>>();
    }
    public class BattleInfo
    {
        public int PlayerId;
        public string PlayerName;
        public int Score;
        public int BattleCount;
        public int BattleWinCount;
        public int BattleLoseCount;
        public DateTime LastLoseAt;
        public DateTime LastWinAt;
        public DateTime LastBattleAt;
        public int Rank;
        public bool IsReceived;
        public DateTime ReceivedAt;
    }
}
