/*
 * A view model for a ranked-list screen that talks to the server through NetworkFactory and
 * exposes bindable properties for its view. Showing the screen sends GetSCL, and hiding it sends
 * LeaveSCL. The SCLList handler is subscribed only while the component is enabled. Each SCLList
 * event updates the remaining count, own rank and own score, then rebuilds LeagueEntityList from
 * the list of dictionaries in the reply. Every rebuilt row gets a command that sends ChallengeMem
 * with that row's member id.
 */
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class 视图_排位赛 : BaseViewModel<视图_排位赛>
{
    /// <summary>
    /// One row of the list. Every setter goes through SetProperty, so a bound row view updates when
    /// the handler fills in a field after the row is created.
    /// </summary>
    public class LeagueEntityItemViewModel : BindableObject
    {
        /// <summary>
        /// Filled from the entry's Id key, and sent as the argument of ChallengeMem when this row's
        /// command runs.
        /// </summary>
        ObjectId _leagueMemberId;
        /// <summary>
        /// 点击查看联赛用的
        /// </summary>
        public ObjectId LeagueMemberId
        {
            get { return _leagueMemberId; }
            set { SetProperty(ref _leagueMemberId, value); ; }
        }
        short _score;
        /// <summary>
        /// 积分
        /// </summary>
        public short Score
        {
            get { return _score; }
            set { SetProperty(ref _score, value); ; }
        }
        ObjectId _actorID;
        /// <summary>
        /// 玩家id
        /// </summary>
        public ObjectId ActorId
        {
            get { return _actorID; }
            set { SetProperty(ref _actorID, value); }
        }
        string _actorName;
        /// <summary>
        /// 玩家名称
        /// </summary>
        public string ActorName
        {
            get { return _actorName; }
            set
            {
                SetProperty(ref _actorName, value);
            }
        }
        short _season;
        /// <summary>
        /// 赛季时间
        /// </summary>
        public short Season
        {
            get { return _season; }
            set { SetProperty(ref _season, value); }
        }

        short _rank;
        /// <summary>
        /// 排名
        /// </summary>
        public short Rank
        {
            get { return _rank; }
            set
            {
                SetProperty(ref _rank, value);
            }
        }

        int _level;
        /// <summary>
        /// 等级
        /// </summary>
        public int Level
        {
            get { return _level; }
            set
            {
                SetProperty(ref _level, value);
            }
        }
        string _factionName;

        /// <summary>
        /// 军团名字
        /// </summary>
        public string FactionName
        {
            get { return _factionName; }
            set { SetProperty(ref _factionName, value); }
        }
        /// <summary>
        /// The field named _clickCommand backs ChallengeCommand; the list handler sets it to a
        /// DelegateCommand bound to this row.
        /// </summary>
        ICommand _clickCommand;
        /// <summary>
        /// 绑定的命令
        /// </summary>
        public ICommand ChallengeCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

    }
    /// <summary>
    /// Set from the LeagueRemainCnt key, and only when TryReadDic succeeds, so a reply without that
    /// key keeps the previous count.
    /// </summary>
    int _remainCount;
    public int RemainCount
    {
        get { return _remainCount; }
        set { SetProperty(ref _remainCount, value); }
    }

    /// <summary>
    /// Stored as int although the reply value is read as a short; the short widens on assignment.
    /// </summary>
    int _myRank;
    public int MyRank
    {
        get { return _myRank; }
        set { SetProperty(ref _myRank, value); }
    }
    short _myScore;
    /// <summary>
    /// 我的积分
    /// </summary>
    public short MyScore
    {
        get { return _myScore; }
        set { SetProperty(ref _myScore, value); }
    }

    /// <summary>
    /// Created in OnStart; running it only writes a log line.
    /// </summary>
    ICommand _testCommand;
    public ICommand TestCommand
    {
        get { return _testCommand; }
        set { SetProperty(ref _testCommand, value); }
    }
    /// <summary>
    /// Initialized inline so the view can bind to a list before any reply arrives. Each SCLList
    /// event clears and refills it rather than merging.
    /// </summary>
    public ObservableList<LeagueEntityItemViewModel> LeagueEntityList { get; set; } = new ObservableList<LeagueEntityItemViewModel>();
    /// <summary>
    /// Sends the same GetSCL request that OnShowStart sends, so the list can be requested again
    /// without reopening the screen.
    /// </summary>
    public void 测试打开面板()
    {

        NetworkFactory.SendOperationEvent(OperationEventCode.GetSCL);
    }
    protected override void OnStart()
    {
        Debug.LogFormat("OnStart");
        TestCommand = new DelegateCommand(点击了测试按钮);
    }
    private void 点击了测试按钮()
    {
        Debug.LogFormat("点击了测试按钮");
    }
    protected override void OnShowStart()
    {
        Debug.LogFormat("告诉页面打开了");
        // Requests the list each time the screen starts showing; the answer comes back as the
        // SCLList event handled below.
        NetworkFactory.SendOperationEvent(OperationEventCode.GetSCL);

    }
    protected override void AfterBattle()
    {
        Debug.LogFormat("恢复排位赛界面");
        // Reloads this screen through GraphNodeLoader, using the two node names as written.
        GraphNodeLoader.LoadNode("联赛", "排位赛");
    }
    protected override void OnShowFinished()
    {

    }
    protected override void OnHideStart()
    {
        // Sent when hiding starts, mirroring the GetSCL request sent on show.
        NetworkFactory.SendOperationEvent(OperationEventCode.LeaveSCL); ;
    }
    protected override void OnHideFinished()
    {

    }

    /// <summary>
    /// Adds the same method group that OnDisable removes, so disabling detaches the handler and a
    /// later enable attaches it again.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.SCLList, On新联赛_挑战赛_参赛列表);
    }


    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.SCLList, On新联赛_挑战赛_参赛列表);
    }

    private void On新联赛_挑战赛_参赛列表(ExitGames.Client.Photon.EventData response)
    {
        Debug.LogFormat("On新联赛_挑战赛_参赛列表");
        // Logs every raw key and value of the reply. The cast requires Parameters to be a
        // Dictionary<byte, object>.
        foreach (KeyValuePair<byte, object> item in (Dictionary<byte, object>)response.Parameters)
        {
            Debug.LogFormat("key={0},v={1}", item.Key, item.Value);
        }
        // Each top-level field is optional: TryReadDic returns false when the value is not read,
        // and the matching property then keeps its old value. Keys come from both ParameterCode
        // and SubParameterCode.
        if (GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, (byte)ParameterCode.LeagueRemainCnt, out short remainCnt))
        {
            RemainCount = remainCnt;
        }
        if (GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, (byte)SubParameterCode.Rank, out short myRank))
        {
            MyRank = myRank;
        }
        if (GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, (byte)SubParameterCode.Score, out short myscore))
        {
            MyScore = myscore;
        }
        // The list is cleared before the List key is checked, so a reply without that key leaves
        // the view with an empty list.
        LeagueEntityList.Clear();
        if (GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, (byte)ParameterCode.List, out IList leagueMemlist))
        {
            //遍历每一个对象
            for (int i = 0; i < leagueMemlist.Count; i++)
            {
                // Each element is itself a byte-keyed dictionary. Any key that is missing leaves
                // that row field at its default: 0 for numbers, null for strings, default for
                // ObjectId.
                Dictionary<byte, object> dic = (Dictionary<byte, object>)leagueMemlist[i];
                LeagueEntityItemViewModel vm = new LeagueEntityItemViewModel();
                //1积分
                if (GameUtils.TryReadDic(dic, (byte)LeagueMemberParameterCode.Score, out short leagueMemberScore))
                {
                    vm.Score = leagueMemberScore;
                }
                //2ActoId
                if (GameUtils.TryReadDic(dic, (byte)LeagueMemberParameterCode.ActorId, out ObjectId ActoId))
                {
                    vm.ActorId = ActoId;
                }
                //3ActorName
                if (GameUtils.TryReadDic(dic, (byte)LeagueMemberParameterCode.ActorName, out string ActorName))
                {
                    vm.ActorName = ActorName;
                }
                //4_Season赛季
                if (GameUtils.TryReadDic(dic, (byte)LeagueMemberParameterCode.Season, out short Season))
                {
                    vm.Season = Season;
                }
                //8cmpRank
                if (GameUtils.TryReadDic(dic, (byte)LeagueMemberParameterCode.Rank, out short cmpRank))
                {
                    vm.Rank = cmpRank;
                }

                //_12军团名字
                if (GameUtils.TryReadDic(dic, (byte)LeagueMemberParameterCode.FactionName, out string FactionName))
                {
                    vm.FactionName = FactionName;
                }

                //主键
                if (GameUtils.TryReadDic(dic, (byte)LeagueMemberParameterCode.Id, out ObjectId Id))
                {
                    vm.LeagueMemberId = Id;
                }
                //18玩家等级
                if (GameUtils.TryReadDic(dic, (byte)LeagueMemberParameterCode.PlayerLevel, out int playerLevel))
                {
                    vm.Level = playerLevel;
                }
                // The lambda captures vm, which is declared fresh in each iteration, so each
                // command targets its own row. For example, the third row's command sends the
                // third row's LeagueMemberId.
                vm.ChallengeCommand= new DelegateCommand(() => { OnClickLeagueChallenge(vm); });
                LeagueEntityList.Add(vm);
            }
            // Debug dump of the rebuilt rows. FactionName is not included in it.
            foreach (var item in LeagueEntityList)
            {
                Debug.LogFormat("{0},{1},{2},{3},{4},{5},{6}", item.Score,item.Rank,item.Season, item.ActorId, item.ActorName, item.Level, item.LeagueMemberId);
            }
        }
    }
    /// <summary>
    /// Logs the row's score, then sends ChallengeMem with its LeagueMemberId. If the Id key was
    /// absent, that id is the default ObjectId.
    /// </summary>
    private void OnClickLeagueChallenge(LeagueEntityItemViewModel vm)
    {
        Debug.LogFormat("你点击了{0}", vm.Score);
        NetworkFactory.SendOperationEvent(OperationEventCode.ChallengeMem, vm.LeagueMemberId);
    }
}
