/*
 * Keeps a bindable team-member panel in step with team events from the network. Listeners are
 * added in OnEnable and removed in OnDisable. The full-team event rebuilds ItemList from a list of
 * per-member dictionaries, while the level-up, leave and stop-matching events change single
 * fields. Each row is an ItemViewModel: Load works out its member type and model icon, and its
 * click command sends a player-info request carrying the member's id. The public methods send team
 * operations such as create, leave, and start or cancel matching.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class 视图_队员Dock : BaseViewModel<视图_队员Dock>
{
    /// <summary>
    /// Load picks the member type for each row. Leader takes priority over mirror, and 队员 is the
    /// fallback.
    /// </summary>
    public enum TeamMemberType : byte { 队长, 队员, 幻象 }
    public class ItemViewModel : BindableObject
    {
        /// <summary>
        /// Null when no ModelObject row has the requested model id.
        /// </summary>
        public ModelObject ModelMeta;


        private ICommand _clickCommand;
        public ItemViewModel()
        {

            ClickCommand = new DelegateCommand(OnClick);
        }
        private void OnClick()
        {
            Debug.LogFormat("you clicked at " + Id);
            // Sends this row's player id as the payload of the player-info operation.
            NetworkFactory.SendOperationEvent(OperationEventCode.玩家信息, Id);
        }

        public void Load(ObjectId id, RaceTypeCode race, short modelId, byte level, string playerName, string playerTitle, MmoTypeCode mmoType, bool isLeader)
        {
            Id = id;
            Level = level;

            IsLeader = isLeader;
            Name = playerName;
            if (mmoType == MmoTypeCode.幻梦)
            {
                IsMirror = true;
            }
            else
            {
                IsMirror = false;
            }
            Title = playerTitle;
            // Linear search of the meta table. On a miss, ModelMeta becomes null and Race,
            // ModelName and Sprite keep whatever they held before.
            ModelMeta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == modelId);
            if (ModelMeta != null)
            {
                Race = race.ToString();
                ModelName = ModelMeta.Name;
                Sprite = ModelMeta.IconPrefab;
            }

            // Leader status wins over mirror status. For example, isLeader true with mmoType 幻梦
            // sets IsMirror to true but MemberType to 队长.
            if (IsLeader)
            {
                MemberType = TeamMemberType.队长;
            }
            else if (IsMirror)
            {
                MemberType = TeamMemberType.幻象;
            }
            else
            {
                MemberType = TeamMemberType.队员;
            }
        }

        /// <summary>
        /// Clears the id, level, leader flag, name and title only. IsMirror, MemberType, Race,
        /// ModelName and Sprite keep their last values.
        /// </summary>
        public void Reset()
        {
            Id = ObjectId.Empty;
            Level = 0;
            IsLeader = false;
            Name = "";
            Title = "";
        }

        public ICommand ClickCommand { get => _clickCommand; set => SetProperty(ref _clickCommand, value); }

        public ObjectId Id { get => _id; set => SetProperty(ref _id, value); }
        public bool IsLeader { get => _isLeader; set => SetProperty(ref _isLeader, value); }
        public bool IsMirror { get => _isMirror; set => SetProperty(ref _isMirror, value); }
        public TeamMemberType MemberType { get => _memberType; set => SetProperty(ref _memberType, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string Title { get => _title; set => SetProperty(ref _title, value); }
        public int Level { get => _level; set => SetProperty(ref _level, value); }
        public string Race { get => _race; set => SetProperty(ref _race, value); }
        public string ModelName { get => _modelName; set => SetProperty(ref _modelName, value); }
        public string Sprite { get => _sprite; set => SetProperty(ref _sprite, value); }

        private ObjectId _id;
        private bool _isLeader;
        private bool _isMirror;
        private TeamMemberType _memberType;
        private string _name;
        private string _title;
        private int _level;
        private string _race;
        private string _modelName;
        private string _sprite;
    }

    public ItemViewModel 队员1 { get; set; } = new ItemViewModel();
    public ItemViewModel 队员2 { get; set; } = new ItemViewModel();
    public ItemViewModel 队员3 { get; set; } = new ItemViewModel();
    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();

    private bool hasTeam, isTeamLeader, acceptMirror, teamMatching;

    /// <summary>
    /// Each listener here has a matching removal in OnDisable with the same handler, so a disabled
    /// panel stops receiving team events.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.TeamResultEvent,队伍_全队信息);
        NetworkFactory.AddSubEventListener(SubEventCode.TeamStopMatching, 队伍_停止匹配);
        NetworkFactory.AddSubEventListener(SubEventCode.TeamLeaveEvent, 队伍_离开);

        NetworkFactory.AddSubEventListener(SubEventCode.TeamLevelup,队伍_队员升级);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.TeamResultEvent, 队伍_全队信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.TeamStopMatching, 队伍_停止匹配);
        NetworkFactory.RemoveSubEventListener(SubEventCode.TeamLeaveEvent, 队伍_离开);

        NetworkFactory.RemoveSubEventListener(SubEventCode.TeamLevelup, 队伍_队员升级);
    }

    /// <summary>
    /// Key 1 is the player id and key 2 the new level. Nothing changes when no row in ItemList has
    /// that id.
    /// </summary>
    private void 队伍_队员升级(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId playerId);
        GameUtils.TryReadDic(response.Parameters, 2, out int level);
        var find = ItemList.FirstOrDefault(p => p.Id == playerId);
        if (find != null)
        {
            find.Level = level;
        }
    }

    /// <summary>
    /// Every row is reset, but the rows stay in ItemList. Setting HasTeam to false also clears
    /// IsTeamLeader through its setter.
    /// </summary>
    private void 队伍_离开(EventData response)
    {
        foreach (var item in ItemList)
        {
            item.Reset();
        }
        IsTeamLeader = false;
        HasTeam = false;
        TeamMatching = false;
    }

    private void 队伍_停止匹配(EventData response)
    {
        TeamMatching = false;
    }

    /// <summary>
    /// Key 1 is the leader's id, key 2 the matching flag, and key 3 the member list. The local
    /// player is the team leader exactly when the leader id equals HeroManager.Id.
    /// </summary>
    private void 队伍_全队信息(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        GameUtils.TryReadDic(response.Parameters, 2, out bool matching);
        GameUtils.TryReadDic(response.Parameters, 3, out IList list);
        Debug.LogFormat("队伍_全队信息 dock");
        TeamMatching = matching;
        HasTeam = true;
        if (id == HeroManager.Id)
        {
            IsTeamLeader = true;
        }
        else
        {
            IsTeamLeader = false;
        }
        // Old rows are reset before the list is emptied, and fresh ItemViewModels are built for
        // every member.
        foreach (var item in ItemList)
        {
            item.Reset();
        }
        ItemList.Clear();
        // Each entry must be a Dictionary<byte, object> keyed 1 to 7: user id, model id as short,
        // level as byte, name, title, race and MMO type. The direct casts throw if a key is
        // missing or a boxed value has another type.
        foreach (Dictionary<byte, object> item in list)
        {
            var userId = (ObjectId)item[1];
            var modelId = (short)item[2];
            var level = (byte)item[3];
            var playerName = ((string)item[4]);
            var playerTitle = (string)item[5];
            var race = (RaceTypeCode)item[6];
            var mmoType = (MmoTypeCode)item[7];
            var newItem = new ItemViewModel();
            // A row is marked leader when its user id equals the leader id from key 1.
            var isLeader = userId == id;
            newItem.Load(userId, race, modelId, level, playerName, playerTitle, mmoType, isLeader);
            ItemList.Add(newItem);
        }
        // bool.CompareTo orders false before true, so this ascending sort puts the leader last.
        // For example, [leader, A, B] becomes [A, B, leader].
        ItemList.Sort((a, b) => a.IsLeader.CompareTo(b.IsLeader));
    }


    protected override void Awake()
    {
        base.Awake();

    }
    /// <summary>
    /// Starts with an empty list until the first full-team event arrives.
    /// </summary>
    protected override void OnStart()
    {
        ItemList.Clear();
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

    public void 创建队伍()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.组队创建);
    }
    public void 离开队伍()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.离开队伍);
    }

    /// <summary>
    /// true sends 组队匹配 and false sends 组队匹配取消. TeamMatching is not changed here; it is set by the
    /// full-team and stop-matching handlers.
    /// </summary>
    public void 开始匹配(bool startMatching)
    {
        if (startMatching)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.组队匹配);
        }
        else
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.组队匹配取消);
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
    /// Setting false clears IsTeamLeader before hasTeam itself changes, so a player without a team
    /// is never left marked as leader.
    /// </summary>
    public bool HasTeam
    {
        get => hasTeam; set
        {
            if (!value)
            {
                IsTeamLeader = false;
            }
            SetProperty(ref hasTeam, value);
        }
    }

    public bool IsTeamLeader
    {
        get => isTeamLeader; set
        {
            SetProperty(ref isTeamLeader, value);
        }
    }
    public bool AcceptMirror
    {
        get => acceptMirror; set
        {
            SetProperty(ref acceptMirror, value);
        }
    }

    public bool TeamMatching { get => teamMatching; set => SetProperty(ref teamMatching, value); }
}
