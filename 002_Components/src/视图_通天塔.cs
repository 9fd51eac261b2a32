/*
 * Fills a tower panel from one server reply: floor progress, the top-three ranking rows, reward
 * props, the player's own rank and the days left. OnStart looks up the activity record named "通天塔"
 * and creates three fixed rank rows whose award texts come from 前三名奖励内容. OnShowStart requests the
 * page data. The reply reaches On通天塔_页面数据 through the listener that is active while the component
 * is enabled. That handler rebuilds the floor and prop lists and only updates the existing rank
 * rows. 开始挑战 sends the enter operation using the activity record found in OnStart.
 */
using System.Collections.Generic;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Meta;
using Peppermint.DataBinding;
using UnityEngine;
using ExitGames.Client.Photon;
using System.Linq;

public class 视图_通天塔 : BaseViewModel<视图_通天塔>
{
    private int _floor;

    public int Floor
    {
        get { return _floor; }
        set { SetProperty(ref _floor, value); }
    }

    public ObservableList<FloorItemViewModel> FloorItemList { get; set; } = new ObservableList<FloorItemViewModel>();


    private string _rank;

    public string Rank
    {
        get { return _rank; }
        set { SetProperty(ref _rank, value); }
    }


    public ObservableList<PropItemViewModel> PropItemList { get; set; } = new ObservableList<PropItemViewModel>();

    public ObservableList<RankItemViewModel> RankItemList { get; set; } = new ObservableList<RankItemViewModel>();

    /// <summary>
    /// Must hold at least three strings before OnStart runs, because indices 0 to 2 are read there.
    /// </summary>
    public List<string> 前三名奖励内容;

    /// <summary>
    /// Set in OnStart and read by 开始挑战 for the activity id it sends.
    /// </summary>
    private ActivityObject meta;

    private byte _remainDays;

    public byte RemainDays
    {
        get { return _remainDays; }
        set { SetProperty(ref _remainDays, value); }
    }
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.通天塔_页面数据, On通天塔_页面数据);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.通天塔_页面数据, On通天塔_页面数据);
    }

    public void 查看通天塔排行()
    {
        // Opens the leaderboard view on the 通天塔榜 ranking type.
        视图_排行榜.Show(视图_排行榜.RankTypeCode.通天塔榜);
    }

    public void 领取通天塔奖励()
    {
    }

    private void On通天塔_页面数据(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out byte floor);
        GameUtils.TryReadDic(response.Parameters, 2, out System.Collections.IList rankList);
        GameUtils.TryReadDic(response.Parameters, 3, out System.Collections.IList propList);
        GameUtils.TryReadDic(response.Parameters, 4, out short current_rank);
        GameUtils.TryReadDic(response.Parameters, 5, out byte remain_days);
        // The received value is shifted by one, so a reply floor of 0 shows floor 1.
        this.Floor = floor + 1;
        // Floors are grouped in pages of seven, so Floor 1 to 7 gives page 0, Floor 8 to 14 gives
        // page 1, and Floor 15 gives page 2.
        int floorPage = (int) System.Math.Ceiling(Floor / (float) 7) - 1;
        FloorItemList.Clear();
        // Ten rows start at the first floor of the page, so Floor 8 lists floors 8 to 17. Because
        // pages step by seven, the last three rows of one page are the first three of the next.
        for (byte i = 1; i <= 10; i++)
        {
            var vm=new FloorItemViewModel();
            vm.Floor=floorPage * 7 + i;
            // Floors below the current one are 已完成, the current floor is 进行中 and later floors are
            // 未达到; with Floor 8, row 8 is 进行中 and rows 9 to 17 are 未达到.
            if (vm.Floor < Floor)
            {
                vm.Status = FloorStatusType.已完成;
            }else if (vm.Floor == Floor)
            {
                vm.Status = FloorStatusType.进行中;
            }
            else
            {
                vm.Status = FloorStatusType.未达到;
            }
            this.FloorItemList.Add(vm);
        }

        // All three rows are marked inactive first, so a rank missing from this reply does not
        // keep data from an earlier one.
        foreach (var vm in RankItemList)
        {
            vm.Active = false;
        }
        foreach (Dictionary<byte, object> dic in rankList)
        {
            GameUtils.TryReadDic(dic, 1, out byte rank);
            GameUtils.TryReadDic(dic, 2, out string name);
            GameUtils.TryReadDic(dic, 3, out byte maxFloor);
            GameUtils.TryReadDic(dic, 4, out byte totalRound);
            Debug.LogFormat("found player " + name);
            // Entries are matched to the fixed rows by rank, so ranks other than 1, 2 and 3 are
            // ignored.
            var foundVm = RankItemList.FirstOrDefault(p => p.Rank == rank);
            if (foundVm != null)
            {
                foundVm.PlayerName = name;
                foundVm.MaxFloor = maxFloor;
                foundVm.TotalRound = totalRound;
                foundVm.Active = true;
            }
        }

        PropItemList.Clear();
        foreach (var item in propList)
        {
            // This local meta is the prop record and hides the activity field inside the loop.
            // Each item is unboxed as short, so a boxed value of any other type throws
            // InvalidCastException.
            var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p=>p.Id==(short)item);
            if (meta != null)
            {
                PropItemList.Add(new PropItemViewModel(meta));
            }
        }

        // A positive rank is shown as its number; zero or a negative value shows "未入榜".
        if (current_rank > 0)
        {
            Rank = current_rank.ToString() ?? "";
        }
        else
        {
            Rank = "未入榜";
        }

        RemainDays = remain_days;
    }

    public void 开始挑战()
    {
        // The arguments are sent in this order: the activity record's Id, then the 通天塔 activity
        // code as a byte.
        NetworkFactory.SendOperationEvent(OperationEventCode.通天塔进入,new object[]{meta.Id,(byte)Hope.Common.Code.ActivityCode.通天塔});
    }

    protected override void OnStart()
    {
        // Takes the first activity record whose Name equals "通天塔".
        meta = MetaTable<ActivityObject>.ItemList.FirstOrDefault(p => p.Name == "通天塔");

        RankItemList.Clear();
        // The rows are created once per OnStart, and the page-data handler then only updates their
        // name, floor, round and Active fields.
        RankItemList.Add(new RankItemViewModel(){Rank = 1,Award = 前三名奖励内容[0]});
        RankItemList.Add(new RankItemViewModel(){Rank = 2,Award = 前三名奖励内容[1]});
        RankItemList.Add(new RankItemViewModel(){Rank = 3,Award = 前三名奖励内容[2]});
    }

    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.通天塔请求);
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
    /// The values rise from 未达到 (0) through 进行中 (1) to 已完成 (2) as a floor moves from ahead of the
    /// player to behind.
    /// </summary>
    public enum FloorStatusType : byte
    {
        未达到 = 0,
        进行中 = 1,
        已完成 = 2,
    }
    
    public class FloorItemViewModel : BindableObject
    {
        private int _floor;

        public int Floor
        {
            get { return _floor; }
            set { SetProperty(ref _floor, value); }
        }

        private FloorStatusType _status;

        public FloorStatusType Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }
    }

    /// <summary>
    /// Each prop row captures its PropObject, so clicking it opens 视图_道具静态详情 for that exact record;
    /// its sprite is the record's Icon.
    /// </summary>
    public class PropItemViewModel : BindableObject
    {
        private string _sprite;
        private ICommand _clickPropMeta;

        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }

        public ICommand ClickPropMeta
        {
            get { return _clickPropMeta; }
            set { SetProperty(ref _clickPropMeta, value); }
        }

        public PropItemViewModel(PropObject meta)
        {
            this.ClickPropMeta=new DelegateCommand(() => 视图_道具静态详情.Show(meta));
            Sprite = meta.Icon;
        }
    }

    /// <summary>
    /// Active is true only for rows that received data in the latest page reply.
    /// </summary>
    public class RankItemViewModel : BindableObject
    {
        private byte _rank;

        public byte Rank
        {
            get { return _rank; }
            set { SetProperty(ref _rank, value); }
        }

        private string _playerName;

        public string PlayerName
        {
            get { return _playerName; }
            set { SetProperty(ref _playerName, value); }
        }

        private byte _totalRound;

        public byte TotalRound
        {
            get { return _totalRound; }
            set { SetProperty(ref _totalRound, value); }
        }

        private byte _maxFloor;

        public byte MaxFloor
        {
            get { return _maxFloor; }
            set { SetProperty(ref _maxFloor, value); }
        }

        private bool _active;

        public bool Active
        {
            get { return _active; }
            set { SetProperty(ref _active, value); }
        }

        private string _award;

        public string Award
        {
            get { return _award; }
            set { SetProperty(ref _award, value); }
        }
    }
}
