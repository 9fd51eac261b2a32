/*
 * Backs the ladder screen. It holds the player's own ranking entry, the ranking list for one
 * region, a battle log list and the remaining challenge counts, each filled by its own server
 * event handler while the component is enabled. Showing the view requests only the player's
 * ranking. Region switches and the return-to-own-region action request a ranking list, and that
 * reply sets SelectedRegionId, MyRegionId and IsSameRegion. Region ids are stored zero-based and
 * sent one-based. Starting a match runs a coroutine that waits one to five seconds before sending
 * the challenge, with Matching blocking overlapping starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_天梯赛 : BaseViewModel<视图_天梯赛>
{
    /// <summary>
    /// One battle log row; clicking it asks the server for that battle's details by BattleId.
    /// </summary>
    public class BattleLogItemViewModel : BindableObject
    {
        /// <summary>
        /// Plain field with no change notification, used only as the request key in
        /// OnClickBattleLog.
        /// </summary>
        public ObjectId BattleId;

        private DateTime _createdAt;

        private int _level;

        private int _stage;

        private bool _isWin;

        private string _playerName;

        private string _stepName;

        private string _serverName;

        private ICommand _clickCommand;

        public DateTime CreatedAt
        {
            get
            {
                return _createdAt;
            }
            set
            {
                SetProperty(ref _createdAt, value, "CreatedAt");
            }
        }

        public int Level
        {
            get
            {
                return _level;
            }
            set
            {
                SetProperty(ref _level, value, "Level");
            }
        }

        public int Stage
        {
            get
            {
                return _stage;
            }
            set
            {
                SetProperty(ref _stage, value, "Stage");
            }
        }

        public bool IsWin
        {
            get
            {
                return _isWin;
            }
            set
            {
                SetProperty(ref _isWin, value, "IsWin");
            }
        }

        public string PlayerName
        {
            get
            {
                return _playerName;
            }
            set
            {
                SetProperty(ref _playerName, value, "PlayerName");
            }
        }

        public string StepName
        {
            get
            {
                return _stepName;
            }
            set
            {
                SetProperty(ref _stepName, value, "StepName");
            }
        }

        public string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                SetProperty(ref _serverName, value, "ServerName");
            }
        }

        public ICommand ClickCommand
        {
            get
            {
                return _clickCommand;
            }
            set
            {
                SetProperty(ref _clickCommand, value, "ClickCommand");
            }
        }
    }

    /// <summary>
    /// One row of the ranking list; the same type also holds the player's own entry in MyRank.
    /// </summary>
    public class RankItemViewModel : BindableObject
    {
        private int _rank;

        private string _playerName;

        private string _stepName;

        private string _serverName;

        private int _score;

        public int Rank
        {
            get
            {
                return _rank;
            }
            set
            {
                SetProperty(ref _rank, value, "Rank");
            }
        }

        public string PlayerName
        {
            get
            {
                return _playerName;
            }
            set
            {
                SetProperty(ref _playerName, value, "PlayerName");
            }
        }

        public string StepName
        {
            get
            {
                return _stepName;
            }
            set
            {
                SetProperty(ref _stepName, value, "StepName");
            }
        }

        public string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                SetProperty(ref _serverName, value, "ServerName");
            }
        }

        public int Score
        {
            get
            {
                return _score;
            }
            set
            {
                SetProperty(ref _score, value, "Score");
            }
        }
    }

    /// <summary>
    /// Set together with RemainBuyAmount and RemainBuyLimitAmount from keys 1, 2 and 3 of the count
    /// refresh event.
    /// </summary>
    private int _remainAmount;

    private int _remainBuyAmount;

    private int _remainBuyLimitAmount;

    /// <summary>
    /// True from the first step of the match coroutine until that coroutine sends the challenge or
    /// 停止匹配 clears it.
    /// </summary>
    private bool _matching;

    /// <summary>
    /// Zero-based region whose ranking is shown; it is set only when a ranking reply arrives.
    /// </summary>
    private int _selectedRegionId;

    private int _myRegionId;

    private bool _isSameRegion;

    public int RemainAmount
    {
        get
        {
            return _remainAmount;
        }
        set
        {
            SetProperty(ref _remainAmount, value, "RemainAmount");
        }
    }

    public int RemainBuyAmount
    {
        get
        {
            return _remainBuyAmount;
        }
        set
        {
            SetProperty(ref _remainBuyAmount, value, "RemainBuyAmount");
        }
    }

    public int RemainBuyLimitAmount
    {
        get
        {
            return _remainBuyLimitAmount;
        }
        set
        {
            SetProperty(ref _remainBuyLimitAmount, value, "RemainBuyLimitAmount");
        }
    }

    public bool Matching
    {
        get
        {
            return _matching;
        }
        set
        {
            SetProperty(ref _matching, value, "Matching");
        }
    }

    public int SelectedRegionId
    {
        get
        {
            return _selectedRegionId;
        }
        set
        {
            SetProperty(ref _selectedRegionId, value, "SelectedRegionId");
        }
    }

    public int MyRegionId
    {
        get
        {
            return _myRegionId;
        }
        set
        {
            SetProperty(ref _myRegionId, value, "MyRegionId");
        }
    }

    public bool IsSameRegion
    {
        get
        {
            return _isSameRegion;
        }
        set
        {
            SetProperty(ref _isSameRegion, value, "IsSameRegion");
        }
    }

    public ObservableList<RankItemViewModel> RankList { get; set; } = new ObservableList<RankItemViewModel>();

    public ObservableList<BattleLogItemViewModel> BattleLogList { get; set; } = new ObservableList<BattleLogItemViewModel>();

    /// <summary>
    /// A single instance updated in place by On天梯赛_我的排名, so bindings to its properties refresh
    /// without the object being replaced.
    /// </summary>
    public RankItemViewModel MyRank { get; set; } = new RankItemViewModel();

    /// <summary>
    /// Paired with OnDisable using the same handlers, so all four events reach this view only while
    /// it is enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.天梯赛_我的排名, On天梯赛_我的排名);
        NetworkFactory.AddSubEventListener(SubEventCode.天梯赛_天梯排行, On天梯赛_天梯排行);
        NetworkFactory.AddSubEventListener(SubEventCode.天梯赛_刷新次数, On天梯赛_刷新次数);
        NetworkFactory.AddSubEventListener(SubEventCode.天梯赛_战报列表, On天梯赛_战报列表);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.天梯赛_我的排名, On天梯赛_我的排名);
        NetworkFactory.RemoveSubEventListener(SubEventCode.天梯赛_天梯排行, On天梯赛_天梯排行);
        NetworkFactory.RemoveSubEventListener(SubEventCode.天梯赛_刷新次数, On天梯赛_刷新次数);
        NetworkFactory.RemoveSubEventListener(SubEventCode.天梯赛_战报列表, On天梯赛_战报列表);
    }

    private void On天梯赛_刷新次数(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out int value);
        GameUtils.TryReadDic(response.Parameters, 2, out int value2);
        GameUtils.TryReadDic(response.Parameters, 3, out int value3);
        RemainAmount = value;
        RemainBuyAmount = value2;
        RemainBuyLimitAmount = value3;
    }

    /// <summary>
    /// Rebuilds RankList from key 1, a list of dictionaries that are each deserialized into a
    /// ranking contract. Keys 2 and 3 carry the shown region and the player's own region as
    /// one-based bytes.
    /// </summary>
    private void On天梯赛_天梯排行(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList value);
        GameUtils.TryReadDic(response.Parameters, 2, out byte value2);
        GameUtils.TryReadDic(response.Parameters, 3, out byte value3);
        RankList.Clear();
        foreach (Dictionary<byte, object> item in value)
        {
            HighLadderRaceEntityContract highLadderRaceEntityContract = new HighLadderRaceEntityContract();
            NetworkDataContract<HighLadderRaceEntityContract>.Deserialize(item, highLadderRaceEntityContract);
            RankItemViewModel rankItemViewModel = new RankItemViewModel();
            rankItemViewModel.Rank = highLadderRaceEntityContract.rank;
            rankItemViewModel.Score = highLadderRaceEntityContract.score;
            rankItemViewModel.PlayerName = highLadderRaceEntityContract.actorName;
            rankItemViewModel.ServerName = highLadderRaceEntityContract.serverName;
            rankItemViewModel.StepName = ((SectionEnum)highLadderRaceEntityContract.sectionId).ToString();
            // Entries in section 4 ranked 3 or better get a fixed label in place of the section
            // name; the player's own entry in On天梯赛_我的排名 gets no such override.
            if (highLadderRaceEntityContract.sectionId == 4 && highLadderRaceEntityContract.rank <= 3)
            {
                rankItemViewModel.StepName = "无敌爸爸";
            }
            RankList.Add(rankItemViewModel);
        }
        Debug.LogFormat("-------------- On天梯赛_天梯排行 {0},{1}", value2 - 1, value3 - 1);
        // Both region ids are stored zero-based, so a wire value of 3 becomes 2; 返回我的赛区 and
        // OnRegionChanged add 1 back before sending.
        MyRegionId = value3 - 1;
        SelectedRegionId = value2 - 1;
        if (_selectedRegionId == _myRegionId)
        {
            IsSameRegion = true;
        }
        else
        {
            IsSameRegion = false;
        }
    }

    /// <summary>
    /// Unlike the list events, this handler deserializes the whole parameter dictionary as one
    /// contract rather than reading a nested list at key 1.
    /// </summary>
    private void On天梯赛_我的排名(EventData response)
    {
        HighLadderRaceEntityContract highLadderRaceEntityContract = new HighLadderRaceEntityContract();
        NetworkDataContract<HighLadderRaceEntityContract>.Deserialize(response.Parameters, highLadderRaceEntityContract);
        Debug.LogFormat("On天梯赛_我的排名 ---- 收到了 " + highLadderRaceEntityContract.score);
        MyRank.Rank = highLadderRaceEntityContract.rank;
        MyRank.Score = highLadderRaceEntityContract.score;
        MyRank.PlayerName = highLadderRaceEntityContract.actorName;
        MyRank.ServerName = highLadderRaceEntityContract.serverName;
        MyRank.StepName = ((SectionEnum)highLadderRaceEntityContract.sectionId).ToString();
    }

    private void On天梯赛_战报列表(EventData response)
    {
        // Clears and rebuilds BattleLogList from the list at key 1.
        GameUtils.TryReadDic(response.Parameters, 1, out IList value);
        BattleLogList.Clear();
        foreach (Dictionary<byte, object> item in value)
        {
            HighLadderBattleLogContract highLadderBattleLogContract = new HighLadderBattleLogContract();
            NetworkDataContract<HighLadderBattleLogContract>.Deserialize(item, highLadderBattleLogContract);
            // vm is declared inside the loop, so each ClickCommand closure captures its own row
            // and sends that row's BattleId.
            BattleLogItemViewModel vm = new BattleLogItemViewModel();
            vm.Level = highLadderBattleLogContract.Level;
            vm.Stage = highLadderBattleLogContract.Stage;
            vm.StepName = highLadderBattleLogContract.Section.ToString();
            vm.CreatedAt = highLadderBattleLogContract.CreatedAt;
            vm.PlayerName = highLadderBattleLogContract.PlayerName;
            vm.ServerName = highLadderBattleLogContract.ServerName;
            vm.BattleId = highLadderBattleLogContract.BattleId;
            vm.IsWin = highLadderBattleLogContract.IsWin;
            vm.ClickCommand = new DelegateCommand(delegate
            {
                OnClickBattleLog(vm);
            });
            BattleLogList.Add(vm);
        }
    }

    private void OnClickBattleLog(BattleLogItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.天梯赛_获取战报具体内容, vm.BattleId);
    }

    private void On天梯赛_玩家列表(EventData response)
    {
    }

    protected override void OnStart()
    {
    }

    /// <summary>
    /// Only the player's own ranking is requested here; the other lists are filled when their
    /// events arrive.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.天梯赛_我的排名);
    }

    protected override void OnShowFinished()
    {
    }

    protected override void OnHideStart()
    {
    }

    protected override void OnHideFinished()
    {
    }

    /// <summary>
    /// Does nothing while Matching is true. StartCoroutine runs _匹配 up to its first yield at once,
    /// so Matching is already true when this returns and a second call is ignored.
    /// </summary>
    public void 开始匹配()
    {
        if (!Matching)
        {
            StartCoroutine(_匹配());
            Debug.LogFormat("SelectedRegionId is " + SelectedRegionId);
        }
    }

    /// <summary>
    /// Stops every coroutine started on this component, not only the match, and clears Matching; if
    /// the wait had not finished, no challenge request is sent.
    /// </summary>
    public void 停止匹配()
    {
        StopAllCoroutines();
        Matching = false;
    }

    /// <summary>
    /// Requests the ranking of the player's own region, turning the stored zero-based id back into
    /// one-based.
    /// </summary>
    public void 返回我的赛区()
    {
        Debug.LogFormat("返回我的赛区:" + MyRegionId);
        NetworkFactory.SendOperationEvent(OperationEventCode.天梯赛_获取天梯排行, (byte)(MyRegionId + 1));
    }

    public void 购买次数()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.天梯赛_购买挑战机会);
    }

    /// <summary>
    /// rid is zero-based. IsSameRegion updates at once, but a ranking request is sent only for a
    /// region other than the one shown, and SelectedRegionId changes only when that reply arrives.
    /// For example, with region 0 shown and rid 2, byte 3 is sent.
    /// </summary>
    public void OnRegionChanged(int rid)
    {
        Debug.LogFormat("-------------- OnRegionChanged {0},{1},{2}", rid, SelectedRegionId, MyRegionId);
        if (rid == MyRegionId)
        {
            IsSameRegion = true;
        }
        else
        {
            IsSameRegion = false;
        }
        if (rid != SelectedRegionId)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.天梯赛_获取天梯排行, (byte)(rid + 1));
        }
    }

    /// <summary>
    /// Waits a whole number of seconds from 1 to 5, because Random.Next excludes its upper bound,
    /// then sends the challenge and clears Matching. Each run seeds the generator from the hash of
    /// a new Guid.
    /// </summary>
    private IEnumerator _匹配()
    {
        Matching = true;
        int random = new System.Random(Guid.NewGuid().GetHashCode()).Next(1, 6);
        yield return new WaitForSeconds(random);
        NetworkFactory.SendOperationEvent(OperationEventCode.天梯赛_发起挑战);
        Matching = false;
    }
}
