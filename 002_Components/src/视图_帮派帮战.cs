/*
 * Drives the faction-battle screen: a per-second countdown, the player's score and two ranking
 * lists, one of factions and one of members, switched by a page tab. OnShowStart sets ModelName
 * from the meta table and requests the battle info. The 帮派_排名 handler, attached only while the
 * component is enabled, rebuilds both lists and resets _leftSeconds. The TimeCountDown coroutine,
 * started in OnStart, counts _leftSeconds down and renders it into TimeLeft. OnHideStart sends a
 * further operation when the view starts hiding, while 挑战 sends the attack request and 查看排名 opens
 * the leaderboard.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Peppermint.DataBinding;
using ExitGames.Client.Photon;
using Hope.Common.Meta;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Meta.Model;
using System.Linq;
using System;
using Hope.Common.Protocol;

public class 视图_帮派帮战 : BaseViewModel<视图_帮派帮战>
{
    #region 数据

    private string _modelName;
    public string ModelName
    {
        get { return _modelName; }
        set
        {
            SetProperty(ref _modelName, value, nameof(ModelName));
        }
    }

    private string _timeLeft;
    public string TimeLeft
    {
        get { return _timeLeft; }
        set
        {
            SetProperty(ref _timeLeft, value, nameof(TimeLeft));
        }
    }
    private long _myScore;
    public long MyScore
    {
        get { return _myScore; }
        set
        {
            SetProperty(ref _myScore, value, nameof(MyScore));
        }
    }

    public class FactionItemViewModel : BindableObject
    {
        private int _rank;
        public int Rank
        {
            get { return _rank; }
            set
            {
                SetProperty(ref _rank, value);
            }
        }

        private string _factionName;
        public string FactionName
        {
            get { return _factionName; }
            set
            {
                SetProperty(ref _factionName, value);
            }
        }

        private int _memberAmount;
        public int MemberAmount
        {
            get { return _memberAmount; }
            set
            {
                SetProperty(ref _memberAmount, value);
            }
        }

        private long _score;
        public long Score
        {
            get { return _score; }
            set
            {
                SetProperty(ref _score, value);
            }
        }
    }
    public ObservableList<FactionItemViewModel> FactionViewModelList { get; set; } = new ObservableList<FactionItemViewModel>();

    public class MemberItemViewModel : BindableObject
    {
        private int _rank;
        public int Rank
        {
            get { return _rank; }
            set
            {
                SetProperty(ref _rank, value);
            }
        }

        private string _playerName;
        public string PlayerName
        {
            get { return _playerName; }
            set
            {
                SetProperty(ref _playerName, value);
            }
        }

        private FactionRoleType _role;
        public FactionRoleType Role
        {
            get { return _role; }
            set
            {
                SetProperty(ref _role, value);
            }
        }

        private long _score;
        public long Score
        {
            get { return _score; }
            set
            {
                SetProperty(ref _score, value);
            }
        }
    }
    public ObservableList<MemberItemViewModel> MemberViewModelList { get; set; } = new ObservableList<MemberItemViewModel>();

    /// <summary>
    /// Tab values are matched by name in OnClickPageTab. 帮派排名 is 0 and 个人排名 is 1.
    /// </summary>
    public enum FactionBattlePageTabEnum : byte
    {
        帮派排名,
        个人排名
    }

    private FactionBattlePageTabEnum _factionBattlePageTab;
    public FactionBattlePageTabEnum FactionBattlePageTab
    {
        get { return _factionBattlePageTab; }
        set
        {
            SetProperty(ref _factionBattlePageTab, value);
        }
    }
    #endregion

    public void OnClickPageTab(string tabName)
    {
        // Enum.TryParse is case-sensitive here and also accepts numeric strings, so "个人排名" or "1"
        // both select the member tab. Any other string leaves the current tab unchanged.
        if (Enum.TryParse(tabName, out FactionBattlePageTabEnum result))
        {
            FactionBattlePageTab = result;
        }
    }

    /// <summary>
    /// Each pass waits one second, then either ticks down and formats the remainder or shows the
    /// ended text once _leftSeconds reaches 0. It finally starts a fresh copy of itself so the
    /// display keeps updating.
    /// </summary>
    private IEnumerator TimeCountDown()
    {
        yield return new WaitForSeconds(1);
        if(_leftSeconds > 0)
        {
            _leftSeconds -= 1;
            // Example: with 3725 seconds left, the tick leaves 3724, shown as 00.01:02:04
            // (days.hours:minutes:seconds).
            TimeSpan myTimeSpan = TimeSpan.FromSeconds(_leftSeconds);
            TimeLeft = "帮派攻城战结束:" + myTimeSpan.ToString(@"dd\.hh\:mm\:ss");
        }
        else
            TimeLeft = "<color=red>已结束</color>";

        StartCoroutine(TimeCountDown());
    }


    protected override void OnStart()
    {
        StartCoroutine(TimeCountDown());
    }

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.帮派_排名, 帮派_推送帮战排名);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.帮派_排名, 帮派_推送帮战排名);
    }

    public void 查看排名()
    {
        // Opens the leaderboard view on the 帮战积分榜 ranking.
        视图_排行榜.Show(视图_排行榜.RankTypeCode.帮战积分榜);
    }

    /// <summary>
    /// Shared between the push handler, which overwrites it with the server's remaining time, and
    /// TimeCountDown, which decrements it once per second.
    /// </summary>
    private int _leftSeconds;
    private void 帮派_推送帮战排名(EventData response)
    {
        response.Parameters.TryReadDic((byte)ParameterCode.Default, out IList factionRank);
        response.Parameters.TryReadDic((byte)2, out IList playerRank);
        response.Parameters.TryReadDic((byte)3, out long score);
        // Key 4 holds the remaining seconds that restart the countdown, and key 3 holds the
        // player's own score.
        response.Parameters.TryReadDic((byte)4, out int range);
        _leftSeconds = range;
        MyScore = score;
        GameLog.Info("帮派_推送帮战排名:" + _leftSeconds);

        // Both ranking lists are rebuilt from every push; members come ranked, first to last.
        FactionViewModelList.Clear();
        MemberViewModelList.Clear();
        foreach (Dictionary<byte, object> item in factionRank)
        {
            // Faction rank is taken from the contract itself, unlike member rank below.
            var c = NetworkDataContract<FactionBattleRankContract>.Deserialize(item, new FactionBattleRankContract());
            FactionViewModelList.Add(new FactionItemViewModel { Rank = c.Rank, FactionName = c.FactionName, MemberAmount = c.MemberAmount, Score = c.TotalScore });
        }
        foreach (Dictionary<byte, object> item in playerRank)
        {
            var m = NetworkDataContract<FactionMemberRankEntity>.Deserialize(item, new FactionMemberRankEntity());
            // A member's rank is its position in the list: the first member added becomes 1,
            // because the list was just cleared.
            MemberViewModelList.Add(new MemberItemViewModel { Rank = MemberViewModelList.Count + 1, PlayerName = m.PlayerName, Role = m.Role, Score = m.TotalScore });
        }
    }

    public void 挑战()
    {
        var args = new object[] { };
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派_发起攻城战, args);
    }

    protected override void OnShowStart()
    {
        // If the meta table has no row with this id, ModelName keeps whatever value it held
        // before.
        var mdata = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == 60);
        if (mdata != null)
        {
            ModelName = mdata.Name;
        }
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派_帮战信息, new object[] { });
    }

    #region Unity Lifecycle

    protected override void OnShowFinished()
    {

    }

    protected override void OnHideStart()
    {
        // Hiding the view sends the 帮派_推送帮战排名 operation with no arguments.
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派_推送帮战排名, new object[] { });
    }

    protected override void OnHideFinished()
    {
    
    }
    #endregion
}
