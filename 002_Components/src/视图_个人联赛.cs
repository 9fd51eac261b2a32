/*
 * Drives the 个人联赛 activity page: match and cancel commands, the player's rank and score, a ranking
 * list and a start countdown. OnStart finds the activity's meta row by name, and every request
 * after that carries meta.Id. Showing sends a 基础数据 request, and the 个人联赛_页面数据 reply refreshes all
 * bound fields and the list. Hiding always sends a cancel-match request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Peppermint.DataBinding;
using Hope.Common.Code;
using ExitGames.Client.Photon;
using System.Linq;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MEC;
using UnityEngine;
using UnityEngine.Timeline;
using Hope.Common.Model;

public class 视图_个人联赛 : BaseViewModel<视图_个人联赛>
{
    private CoroutineHandle _coroutineHandle;
    ActivityObject meta;

    public byte TodayAmount
    {
        get { return _todayAmount; }
        set { SetProperty(ref _todayAmount, value); }
    }
    private byte _todayAmount;

    public byte Rank
    {
        get { return _rank; }
        set { SetProperty(ref _rank, value); }
    }
    private byte _rank;

    public int Score
    {
        get { return _score; }
        set { SetProperty(ref _score, value); }
    }
    private int _score;

    /// <summary>
    /// _seconds comes from the server and is counted down by the coroutine. Because it is a short,
    /// at most 32767 seconds, just over nine hours, fit.
    /// </summary>
    private short _seconds;
    public string RemainString
    {
        get { return _remainString; }
        set { SetProperty(ref _remainString, value); }
    }
    private string _remainString;

    public string EndDate
    {
        get { return _endDate; }
        set { SetProperty(ref _endDate, value); }
    }
    private string _endDate;

    public bool Matching
    {
        get { return _matching; }
        set { SetProperty(ref _matching, value); }
    }
    private bool _matching;

    public ICommand MatchCommand
    {
        get { return _matchCommand; }
        set { SetProperty(ref _matchCommand, value); }
    }
    private ICommand _matchCommand;

    public ICommand CancelCommand
    {
        get { return _cancelCommand; }
        set { SetProperty(ref _cancelCommand, value); }
    }
    private ICommand _cancelCommand;
    public ObservableList<RankItemViewModel> RankItemList { get; set; } = new ObservableList<RankItemViewModel>();

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.个人联赛_页面数据, On个人联赛_页面数据);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.个人联赛_页面数据, On个人联赛_页面数据);

    }

    public void 查看排名()
    {
        视图_排行榜.Show(视图_排行榜.RankTypeCode.个人联赛榜);
    }

    /// <summary>
    /// Reply keys: 1 today's amount, 2 seconds, 3 end date, 4 matching flag, 5 rank, 6 score, 7
    /// rank list.
    /// </summary>
    void On个人联赛_页面数据(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out byte playerAmount);
        GameUtils.TryReadDic(response.Parameters, 2, out short seconds);
        GameUtils.TryReadDic(response.Parameters, 3, out DateTime endDate);
        GameUtils.TryReadDic(response.Parameters, 4, out bool matching);
        GameUtils.TryReadDic(response.Parameters, 5, out byte rank);
        GameUtils.TryReadDic(response.Parameters, 6, out short score);
        GameUtils.TryReadDic(response.Parameters, 7, out IList list);

        UnityEngine.Debug.LogFormat("On个人联赛_页面数据 " + seconds);

        TodayAmount = playerAmount;
        _seconds = seconds;
        // The colons are escaped so they appear literally, whatever time separator the current
        // culture uses.
        EndDate = endDate.ToString("yyyy年MM月dd日HH\\:mm\\:ss");
        Matching = matching;
        Rank = rank;
        Score = score;
        // Cleared before refilling so that each reply replaces the ranking rows.
        RankItemList.Clear();

        foreach (Dictionary<byte, object> each in list)
        {
            //前端显示
            GameUtils.TryReadDic(each, 1, out byte eachRank);
            GameUtils.TryReadDic(each, 2, out string playerName);
            // The third field is read as a short named lv but shown as the row's Score.
            GameUtils.TryReadDic(each, 3, out short lv);
            RankItemViewModel itemVM = new RankItemViewModel
            {
                Rank = eachRank,
                PlayerName = playerName,
                Score = lv,
            };

            RankItemList.Add(itemVM);
        }
    }

    protected override void OnStart()
    {
        StartCoroutine(CountDown());
        // FirstOrDefault leaves meta null when no row has exactly this Name. OnShowStart,
        // OnHideStart and both commands read meta.Id, so they rely on a match.
        meta = MetaTable<ActivityObject>.ItemList.FirstOrDefault(p => p.Name == "个人联赛");

        MatchCommand = new DelegateCommand(OnClickMatchCommand);
        CancelCommand = new DelegateCommand(OnClickCancelCommand);
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    private void OnClickCancelCommand()
    {
        // Goes through NetworkFactory.InvokeActivityMenu with the 个人联赛_取消匹配 action.
        // OnClickMatchCommand sends the same action through SendOperationEvent directly.
        NetworkFactory.InvokeActivityMenu(meta.Id, (byte)HopeActivityMenuAction.个人联赛_取消匹配);
    }

    private void OnClickMatchCommand()
    {
        // One button toggles: the current Matching value, last set by the server reply, picks
        // cancel or match.
        if (Matching)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.活动_页面交互, meta.Id, (byte)HopeActivityMenuAction.个人联赛_取消匹配);
        }
        else
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.活动_页面交互, meta.Id, (byte)HopeActivityMenuAction.个人联赛_匹配);
        }
    }

    private System.Collections.IEnumerator CountDown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);

            // Decrements before formatting: 3725 seconds left becomes 3724 and shows 01:02:04. hh
            // is the hours component, which never needs days, since a short stays under 86400. At
            // zero or below, the text becomes 未开始.
            if (_seconds > 0)
            {
                _seconds--;
                TimeSpan timeSpan = TimeSpan.FromSeconds(_seconds);

                RemainString = timeSpan.ToString("hh\\:mm\\:ss");
            }
            else
            {
                RemainString = "未开始";
            }
        }
    }

    protected override void OnShowStart()
    {
        //打开界面
        NetworkFactory.SendOperationEvent(OperationEventCode.活动_页面交互, meta.Id, (byte)HopeActivityMenuAction.基础数据);
    }

    protected override void OnShowFinished()
    {

    }

    protected override void OnHideStart()
    {
        // Sent on every hide, whether or not Matching is set.
        NetworkFactory.SendOperationEvent(OperationEventCode.活动_页面交互, meta.Id, (byte)HopeActivityMenuAction.个人联赛_取消匹配);
    }

    protected override void OnHideFinished()
    {

    }

    /// <summary>
    /// A bound ranking row filled from one element of the reply's key-7 list.
    /// </summary>
    public class RankItemViewModel : BindableObject
    {
        public byte Rank
        {
            get { return _rank; }
            set { SetProperty(ref _rank, value); }
        }
        private byte _rank;

        public string PlayerName
        {
            get { return _playerName; }
            set { SetProperty(ref _playerName, value); }
        }
        private string _playerName;

        public int Score
        {
            get { return _score; }
            set { SetProperty(ref _score, value); }
        }
        private int _score;
    }
}
