/*
 * Shows the player's score and rank for 诸侯混战, along with battle records and a ranking table.
 * OnShowStart sets ModelName and sends the 诸侯混战 operation event. While the component is enabled,
 * the 诸侯混战_面板信息 sub event is routed to On诸侯混战_面板信息. That handler reads a byte-keyed parameter
 * dictionary and replaces the contents of RecordList and RankList. Each record row has a command
 * that sends its battle id with the 战斗录像 event, and the six 保存配置 methods send 诸侯混战_打开关卡 with
 * levels 1 to 6.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using MongoDB.Bson;
using Peppermint.DataBinding;
using Hope.Common.Code;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;


/// <summary>
/// 每个视图动态创建的视图模型必须标记为 public，否则 NotifyPropertyChange 的视图模型不会生成代码
/// </summary>

/// <summary>
/// 每个视图模型对应一个类，视图模型的类名必须和视图的名字以及挂载的脚本名字完全一致
/// </summary>
public class 视图_诸侯混战 : BaseViewModel<视图_诸侯混战>
{
  
    private int _rank;

    /// <summary>
    /// Set only from the panel event, which takes it from key 2 of the response parameters.
    /// </summary>
    public int Rank
    {
        get { return _rank; }
        set { SetProperty(ref _rank, value); }
    }

    private int _score;

    /// <summary>
    /// Set only from the panel event, which takes it from key 1 of the response parameters.
    /// </summary>
    public int Score
    {
        get { return _score; }
        set { SetProperty(ref _score, value); }
    }

    /// <summary>
    /// The listener stays registered only between OnEnable and OnDisable, so panel events that
    /// arrive while the view is disabled do not reach this handler.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.诸侯混战_面板信息, On诸侯混战_面板信息);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.诸侯混战_面板信息, On诸侯混战_面板信息);
    }

    /// <summary>
    /// Top-level keys are 1 score, 2 rank, 3 record list and 4 rank list. The TryReadDic results
    /// are not checked, so each local holds whatever the out parameter received.
    /// </summary>
    private void On诸侯混战_面板信息(EventData response)
    {
        int score;
        GameUtils.TryReadDic(response.Parameters, (byte)1, out score);
        int rank;
        GameUtils.TryReadDic(response.Parameters, (byte)2, out rank);
        IList recordList;
        GameUtils.TryReadDic(response.Parameters, (byte)3, out recordList);

        IList rankList;
        GameUtils.TryReadDic(response.Parameters, (byte)4, out rankList);

        Score = score;
        Rank = rank;
        // Both lists are cleared before refilling, so each event replaces the previous rows
        // instead of appending to them.
        RecordList.Clear();
        RankList.Clear();
        
        // Every element is cast to Dictionary<byte, object> by the foreach. Keys are 1 battle id,
        // 2 blue name, 3 blue win, 4 red name and 5 red win.
        foreach (Dictionary<byte, object> KVP in recordList)
        {
            ObjectId id;
            GameUtils.TryReadDic(KVP,(byte)1 ,out id);
            string bluePlayerName;
            GameUtils.TryReadDic(KVP,(byte)2,out bluePlayerName);
            bool blueWin;
            GameUtils.TryReadDic(KVP,(byte)3,out blueWin);
            string redPlayerName;
            GameUtils.TryReadDic(KVP,(byte)4,out redPlayerName);
            bool redWin;
            GameUtils.TryReadDic(KVP,(byte)5,out redWin);
            
            视图_诸侯混战.RecordItemViewModel item=new 视图_诸侯混战.RecordItemViewModel();
            item.BattleId =  id;
            item.BluePlayerName =  bluePlayerName;
            item.BlueWin =  blueWin;
            item.RedPlayerName =  redPlayerName;
            item.RedWin =  redWin;
            // item is declared inside the loop, so each lambda captures its own row and sends that
            // row's BattleId.
            item.ClickCommand=new DelegateCommand(()=>{OnClickBattleRecord(item);});
            RecordList.Add(item);
        }
        
        // Rank entries use keys 1 name, 2 score and 3 rank. The locals are named score1 and rank1
        // because score and rank are already taken by the view's own values.
        foreach (Dictionary<byte, object> KVP in rankList)
        {
         
            string playerName;
            GameUtils.TryReadDic(KVP,(byte)1,out playerName);
            int score1;
            GameUtils.TryReadDic(KVP,(byte)2,out score1);
            int rank1;
            GameUtils.TryReadDic(KVP,(byte)3,out rank1);
            
            
            视图_诸侯混战.RankItemViewModel item=new 视图_诸侯混战.RankItemViewModel();
            item.PlayerName =  playerName;
            item.Score =  score1;
            item.Rank =  rank1;
            RankList.Add(item);
            Debug.LogFormat("------{0},{1},{2}",playerName,score1,rank1);

        }
        
    }

    /// <summary>
    /// Sends the clicked row's BattleId with the 战斗录像 operation event.
    /// </summary>
    void OnClickBattleRecord(视图_诸侯混战.RecordItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.战斗录像, vm.BattleId);
    }
    
    public class RankItemViewModel : BindableObject
    {
       

        private string _playerName;

        public string PlayerName

        {
            get { return _playerName; }
            set { SetProperty(ref _playerName, value); }
        }

        private int _rank;

        public int Rank
        {
            get { return _rank; }
            set { SetProperty(ref _rank, value); }
        }

        private int _score;

        public int Score
        {
            get { return _score; }
            set { SetProperty(ref _score, value); }
        }


    }
    
    /// <summary>
    /// BattleId is a plain field rather than a SetProperty property, so the view is not bound to
    /// it; it is read only when ClickCommand runs.
    /// </summary>
    public class RecordItemViewModel : BindableObject
    {
        /// <summary>
        /// 战斗id
        /// </summary>
        public ObjectId BattleId;

        private string _redPlayerName;

        public string RedPlayerName
        {
            get { return _redPlayerName; }
            set { SetProperty(ref _redPlayerName, value); }
        }

        private string _bluePlayerName;

        public string BluePlayerName
        {
            get { return _bluePlayerName; }
            set { SetProperty(ref _bluePlayerName, value); }
        }

        private bool _blueWin;

        public bool BlueWin
        {
            get { return _blueWin; }
            set { SetProperty(ref _blueWin, value); }
        }

        private bool _redWin;

        public bool RedWin
        {
            get { return _redWin; }
            set { SetProperty(ref _redWin, value); }
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }
        
    }

    /// <summary>
    /// Get-only, so the same list instance lives for the whole view; the handler clears and refills
    /// it in place.
    /// </summary>
    public ObservableList<RankItemViewModel> RankList { get; } = new ObservableList<RankItemViewModel>();

    public ObservableList<RecordItemViewModel> RecordList { get; } = new ObservableList<RecordItemViewModel>();

    protected override void OnStart()
    {
 
    }

    private string _modelName;

    public string ModelName
    {
        get { return _modelName; }
        set { SetProperty(ref _modelName, value); }
    }

    protected override void OnShowStart()
    {
        // ModelName comes from the hero's character meta before the request is sent.
        ModelName = HeroManager.CharacterMeta.ModelMeta.Name;
        NetworkFactory.SendOperationEvent(OperationEventCode.诸侯混战);
    }

    // 打开1级
    public void 保存配置1()
    {
        // Each 保存配置 method differs only in the level byte it sends with 诸侯混战_打开关卡, here 1.
        NetworkFactory.SendOperationEvent(OperationEventCode.诸侯混战_打开关卡,(byte)1);
    }

    // 打开2级
    public void 保存配置2()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.诸侯混战_打开关卡,(byte)2);
    }

    // 打开3级
    public void 保存配置3()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.诸侯混战_打开关卡,(byte)3);
    }

    // 打开4级
    public void 保存配置4()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.诸侯混战_打开关卡,(byte)4);
    }

    // 打开5级
    public void 保存配置5()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.诸侯混战_打开关卡,(byte)5);
    }

    // 打开6级
    public void 保存配置6()
    {
        // Highest level sent by these methods is 6.
        NetworkFactory.SendOperationEvent(OperationEventCode.诸侯混战_打开关卡,(byte)6);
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
}
