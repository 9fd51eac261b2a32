/*
 * Holds the local player's team state and three fixed member slots for the team panel. OnStart
 * puts the three slot objects 队员1..3 into ItemList. Server events then fill, reset or update those
 * same objects instead of adding or removing rows, and a slot's Ready flag marks it as filled.
 * HasTeam, IsTeamLeader and TeamMatching are set by the full-team event and cleared by the leave
 * event. NewTeamMemberAlert is raised by a join-request notice and lowered by a click. The public
 * methods only send requests; state changes only when the matching server events arrive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_组队_队员列表 : BaseViewModel<视图_组队_队员列表>
{
    bool hasTeam;
    bool isTeamLeader;
    bool acceptMirror;
    bool _newTeamMemberAlert;
    bool teamMatching;

    /// <summary>
    /// Each subscription here has a matching removal in OnDisable, so team events are handled only
    /// while the component is enabled.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.全队信息, 队伍_全队信息);
        NetworkFactory.AddSubEventListener(SubEventCode.停止匹配队伍, 队伍_停止匹配);
        NetworkFactory.AddSubEventListener(SubEventCode.离开队伍, 队伍_离开);
        NetworkFactory.AddSubEventListener(SubEventCode.队员等级提升, 队伍_队员升级);
        NetworkFactory.AddSubEventListener(SubEventCode.提示是否接受入队, Alert_新队员申请);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.全队信息, 队伍_全队信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.停止匹配队伍, 队伍_停止匹配);
        NetworkFactory.RemoveSubEventListener(SubEventCode.离开队伍, 队伍_离开);
        NetworkFactory.RemoveSubEventListener(SubEventCode.队员等级提升, 队伍_队员升级);
        NetworkFactory.RemoveSubEventListener(SubEventCode.提示是否接受入队, Alert_新队员申请);
    }

    void Alert_新队员申请(EventData response)
    {
        Debug.LogFormat("----- 收到了新队员申请，赶快处理一下吧");
        // The flag stays raised until NewTeamMemberAlert_Onclick clears it, however many notices
        // arrive.
        NewTeamMemberAlert = true;
    }

    public void NewTeamMemberAlert_Onclick()
    {
        NewTeamMemberAlert = false;
    }

    void 队伍_队员升级(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId playerId);
        GameUtils.TryReadDic(response.Parameters, 2, out int newLevel);
        // The slot is found by player id, so a level change for a player who is not in a slot is
        // ignored.
        var model = ItemList.FirstOrDefault(p => p.Id == playerId);
        if (model != null)
        {
            Debug.LogFormat("队员升级:{0},{1}", playerId, newLevel);
            model.Level = newLevel;
        }
    }

    void 队伍_离开(EventData response)
    {
        // Slots are reset, not removed, so ItemList keeps its three entries for the next full-team
        // event.
        foreach (var vm in ItemList)
        {
            vm.Reset();
        }

        IsTeamLeader = false;
        HasTeam = false;
        TeamMatching = false;
    }

    void 队伍_停止匹配(EventData response)
    {
        TeamMatching = false;
    }

    void 队伍_全队信息(EventData response)
    {
        // Keys: 1 leader id, 2 whether the team is matching, 3 the member list.
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId leaderId);
        GameUtils.TryReadDic(response.Parameters, 2, out bool isMatching);
        GameUtils.TryReadDic(response.Parameters, 3, out IList paraList);
        TeamMatching = isMatching;
        HasTeam = true;
        // The player is leader only when the leader id equals the local hero's id.
        if (leaderId == HeroManager.Id)
        {
            IsTeamLeader = true;
        }
        else
        {
            IsTeamLeader = false;
        }

        // Resetting every slot first makes the event replace the previous assignment, so members
        // no longer in the team vanish from the panel.
        foreach (var vm in ItemList)
        {
            vm.Reset();
        }

        foreach (Dictionary<byte, object> item in paraList)
        {
            // These direct casts need the exact boxed types (ObjectId, short, byte, string,
            // string, byte, MmoTypeCode); a value of any other type throws InvalidCastException.
            ObjectId playerId = (ObjectId) item[1];
            short modelId = (short) item[2];
            byte level = (byte) item[3];
            string playerName = (string) item[4];
            string playerTitle = (string) item[5];
            byte isMirrir = (byte) item[6];
            MmoTypeCode mmoType = (MmoTypeCode) item[7];
            // Since all slots were just reset, members fill slots in list order; with four
            // members, slots 1 to 3 fill and the fourth only logs "not found team vm".
            var itemModel = ItemList.FirstOrDefault(p => !p.Ready);
            if (itemModel == null)
            {
                Debug.LogFormat("not found team vm");
                continue;
            }

            itemModel.Ready = true;
            // Load gets a fixed race value and false for mirror, whatever item 6 says.
            itemModel.Load(playerId, RaceTypeCode.人类, modelId, level, playerName, playerTitle, false);
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnStart()
    {
        // ItemList holds the same instances exposed as 队员1..3, so a change made through either
        // path shows in both.
        ItemList.Clear();
        ItemList.Add(队员1);
        ItemList.Add(队员2);
        ItemList.Add(队员3);
    }

    protected override void OnShowStart()
    {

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

    public bool HasTeam
    {
        get => hasTeam;
        set
        {
            // Clearing HasTeam also clears IsTeamLeader, so the player is never shown as leader
            // without a team.
            if (!value)
            {
                IsTeamLeader = false;
            }

            SetProperty(ref hasTeam, value);
        }
    }

    public bool NewTeamMemberAlert
    {
        get => _newTeamMemberAlert;
        set => SetProperty(ref _newTeamMemberAlert, value);
    }

    public bool IsTeamLeader
    {
        get => isTeamLeader;
        set => SetProperty(ref isTeamLeader, value);
    }

    public bool AcceptMirror
    {
        get => acceptMirror;
        set => SetProperty(ref acceptMirror, value);
    }

    public bool TeamMatching
    {
        get => teamMatching;
        set => SetProperty(ref teamMatching, value);
    }

    public ItemViewModel 队员1 { get; set; } = new ItemViewModel();

    public ItemViewModel 队员2 { get; set; } = new ItemViewModel();

    public ItemViewModel 队员3 { get; set; } = new ItemViewModel();

    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();

    public void 创建队伍()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.创建队伍);
    }

    public void 离开队伍()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.离开队伍);
    }

    /// <summary>
    /// True sends a start request and false a stop request; TeamMatching changes only when 停止匹配队伍
    /// or 全队信息 events come back.
    /// </summary>
    public void 开始匹配(bool startMatching)
    {
        if (startMatching)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.开始匹配队伍);
        }
        else
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.停止匹配队伍);
        }
    }

    public void 申请列表()
    {
        Debug.LogFormat("申请列表");
    }

    public void 邀请入队()
    {
        Debug.LogFormat("邀请入队");
    }

    public void 世界喊话()
    {
        Debug.LogFormat("世界喊话");
    }

    /// <summary>
    /// One member slot; Ready separates a filled slot from an empty one.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ModelObject ModelMeta;

        public ItemViewModel()
        {
            // A click sends a join request with the slot's current Id, which is ObjectId.Empty
            // after Reset.
            ClickCommand = new DelegateCommand(OnClick);
        }

        private void OnClick()
        {
            Debug.LogFormat("you clicked at " + Id);
            NetworkFactory.SendOperationEvent(OperationEventCode.申请入队, new object[] {Id});
        }

        public void Load(ObjectId id, RaceTypeCode race, short modelId, byte level, string playerName, string playerTitle, bool isMirror)
        {
            Id = id;
            Level = level;
            IsLeader = false;
            Name = playerName;
            IsMirror = isMirror;
            Title = playerTitle;
            // When no ModelObject matches modelId, Race and ModelName keep whatever values they
            // held before.
            ModelMeta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == modelId);
            if (ModelMeta != null)
            {
                Race = race.ToString();
                ModelName = ModelMeta.Name;
            }

            Ready = true;
        }

        /// <summary>
        /// Reset leaves IsMirror, Race, ModelName and ModelMeta unchanged.
        /// </summary>
        public void Reset()
        {
            Id = ObjectId.Empty;
            Level = 0;
            IsLeader = false;
            Name = "";
            Title = "";
            Ready = false;
        }

        IEnumerator Test()
        {
            yield return new WaitForEndOfFrame();
        }

        ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        ObjectId _id;

        public ObjectId Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        bool _ready;

        public bool Ready
        {
            get => _ready;
            set => SetProperty(ref _ready, value);
        }

        bool _isLeader;

        public bool IsLeader
        {
            get => _isLeader;
            set => SetProperty(ref _isLeader, value);
        }

        bool _isMirror;

        public bool IsMirror
        {
            get => _isMirror;
            set => SetProperty(ref _isMirror, value);
        }

        string _name;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        string _title;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        int _level;

        public int Level
        {
            get => _level;
            set => SetProperty(ref _level, value);
        }

        string _race;

        public string Race
        {
            get => _race;
            set => SetProperty(ref _race, value);
        }

        string _modelName;

        public string ModelName
        {
            get => _modelName;
            set => SetProperty(ref _modelName, value);
        }
    }
}
