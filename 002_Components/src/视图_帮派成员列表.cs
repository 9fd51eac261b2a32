/*
 * Shows the member roster of the player's faction, along with the player's own role, the faction
 * announcement and a flag for pending applications. OnShowStart requests both the member list and
 * the faction details. While enabled, the view handles three sub events: the list handler rebuilds
 * ViewModelList and TotalAmount, the details handler copies only the player's role and the
 * announcement, and the application alert sets NewMemberAlert until Alert_Onclick clears it.
 * Clicking a row selects that row alone and sends a request for that member. FactionSetting opens
 * the settings view.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Peppermint.DataBinding;
using MongoDB.Bson;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using System;
using Hope.Common.Protocol;

public class 视图_帮派成员列表 : BaseViewModel<视图_帮派成员列表>
{
    #region 数据
    /// <summary>
    /// Row model for one member. Id is a plain field set by the constructor and sent when the row
    /// is clicked, while the other values are bindable properties.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ItemViewModel(ObjectId id)
        {
            Id = id;
        }
        private string _memberName;
        public string MemberName
        {
            get { return _memberName; }
            set
            {
                SetProperty(ref _memberName, value);
            }
        }

        //基础最高等级
        private byte _level;
        public byte Level
        {
            get { return _level; }
            set
            {
                SetProperty(ref _level, value);
            }
        }

        //修行阶层
        private byte _stage;
        public byte Stage
        {
            get { return _stage; }
            set
            {
                SetProperty(ref _stage, value);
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

        private RaceTypeCode _race;
        public RaceTypeCode Race
        {
            get { return _race; }
            set
            {
                SetProperty(ref _race, value);
            }
        }

        private int _totalScore;
        public int TotalScore
        {
            get { return _totalScore; }
            set
            {
                SetProperty(ref _totalScore, value);
            }
        }

        private string _lastActiveTime;
        public string LastActiveTime
        {
            get { return _lastActiveTime; }
            set
            {
                SetProperty(ref _lastActiveTime, value);
            }
        }
        public ObjectId Id;

        private int _battleFactionScore;
        public int BattleFactionScore
        {
            get { return _battleFactionScore; }
            set
            {
                SetProperty(ref _battleFactionScore, value);
            }
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                SetProperty(ref _selected, value);
            }
        }
        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set
            {
                SetProperty(ref _clickCommand, value);
            }
        }
    }
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    private string _announcement;
    public string Announcement
    {
        get { return _announcement; }
        set
        {
            SetProperty(ref _announcement, value);
        }
    }

    private FactionRoleType _myRole;
    public FactionRoleType MyRole
    {
        get { return _myRole; }
        set
        {
            SetProperty(ref _myRole, value);
        }
    }

    private bool _newMemberAlert;
    public bool NewMemberAlert
    {
        get { return _newMemberAlert; }
        set
        {
            SetProperty(ref _newMemberAlert, value);
        }
    }

    private short _totalAmount;
    public short TotalAmount
    {
        get { return _totalAmount; }
        set
        {
            SetProperty(ref _totalAmount, value);
        }
    }
    #endregion

    protected override void OnStart()
    {
    }

    private void OnEnable()
    {
        // 视图_帮派内政 also subscribes to the 帮派_帮派详情 sub event. This view reads only the role and the
        // announcement from it.
        NetworkFactory.AddSubEventListener(SubEventCode.帮派_成员信息列表, 成员列表);
        NetworkFactory.AddSubEventListener(SubEventCode.帮派_帮派详情, 帮派_帮派详情);
        NetworkFactory.AddSubEventListener(SubEventCode.Alert_帮派成员申请列表, Alert_帮派成员申请列表);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.帮派_成员信息列表, 成员列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.帮派_帮派详情, 帮派_帮派详情);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Alert_帮派成员申请列表, Alert_帮派成员申请列表);
    }

    private void Alert_帮派成员申请列表(EventData response)
    {
        // The alert's payload is not read; its arrival alone raises the flag.
        NewMemberAlert = true;
    }

    /// <summary>
    /// Clears the flag. Only a new alert event sets it again.
    /// </summary>
    public void Alert_Onclick()
    {
        NewMemberAlert = false;
    }

    private void 帮派_帮派详情(EventData response)
    {
        // Same layout as in 视图_帮派内政: the member record is under Default and the faction record
        // under key 2, and both are deserialized before use.
        response.Parameters.TryReadDic((byte)ParameterCode.Default, out Dictionary<byte, object> memberdict);
        response.Parameters.TryReadDic((byte)2, out Dictionary<byte, object> facdict);

        var faction_member = new FactionMemberEntity();
        NetworkDataContract<FactionMemberEntity>.Deserialize(memberdict, faction_member);

        var faction = new FactionEntity();
        NetworkDataContract<FactionEntity>.Deserialize(facdict, faction);

        MyRole = faction_member.Role;
        Announcement = faction.Announcement;
    }

    private void 成员列表(EventData response)
    {
        response.Parameters.TryReadDic((byte)ParameterCode.Default, out IList memberlist);
        Debug.LogFormat("faction member count is " + memberlist.Count);
        // The roster is rebuilt from scratch on every push, so earlier rows and their selection
        // are discarded.
        ViewModelList.Clear();
        foreach (Dictionary<byte, object> dict in memberlist)
        {
            dict.TryReadDic((byte)ParameterCode.Id, out ObjectId id);
            dict.TryReadDic((byte)ParameterCode.Nickname, out string memberName);
            dict.TryReadDic((byte)2, out FactionRoleType role);
            dict.TryReadDic((byte)ParameterCode.Code, out RaceTypeCode race);
            dict.TryReadDic((byte)12, out byte level);
            dict.TryReadDic((byte)5, out int totalScore);
            dict.TryReadDic((byte)15, out int battleScore);
            // The last-active value is a short treated as minutes, as the 24*60 and /60 arithmetic
            // below shows.
            dict.TryReadDic((byte)ParameterCode.LimitDate, out short lastActive);
            dict.TryReadDic((byte)16, out byte stage);
            var model = new ItemViewModel(id)
            {
                MemberName = memberName,
                Role = role,
                Level = level,
                Stage = stage,
                Race = race,
                TotalScore = totalScore,
                BattleFactionScore = battleScore,
            };

            // The checks run in this order: 0 means online; 1440 or more, or any negative value,
            // is capped at one day; under 60 is shown as minutes; everything else is rounded up to
            // whole hours.
            if(lastActive == 0)
            {
                model.LastActiveTime = "<color=green>在线</color>";
            }
            else if(lastActive >= (24*60) || lastActive < 0)
            {
                model.LastActiveTime = "超过1天";
            }
            else if(lastActive < 60)
            {
                model.LastActiveTime = lastActive.ToString() + "分钟";
            }
            else
            {
                // Rounding up works like this: 61 gives 1.02, shown as 2小时; 120 gives 2小时; 1439
                // gives 23.98, shown as 24小时.
                double result = Math.Ceiling((float)lastActive / 60);
                model.LastActiveTime = result.ToString() + "小时";
            }

            // The closure captures this iteration's model, so each command acts on its own row.
            model.ClickCommand = new DelegateCommand(() =>
            {
                OnClickMember(model);
            });
            ViewModelList.Add(model);
        }
        // TotalAmount follows the number of rows received in this push.
        TotalAmount = (short)ViewModelList.Count; 
    }

    private void OnClickMember(ItemViewModel vm)
    {
        // Unlike the faction list, clicking a row that is already selected keeps it selected and
        // sends the request again. Every other row is cleared first, so only one row stays
        // selected.
        foreach (var vmo in ViewModelList)
        {
            vmo.Selected = false;
        }
        vm.Selected = true;

        var args = new object[] { vm.Id };
        // The clicked member's Id is sent as the only argument.
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派_查看成员, args);
    }

    public void FactionSetting()
    {
        视图_帮派_帮派设置.Show();
    }

    protected override void OnShowStart()
    {
        // Two requests go out on each show: one fills the roster and the other supplies the role
        // and announcement, through the handlers above.
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派_成员信息列表, new object[] { });
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派_帮派详情, new object[] { });
    }

    #region Unity Lifecycle

    protected override void OnShowFinished()
    {

    }

    protected override void OnHideStart()
    {
    }

    protected override void OnHideFinished()
    {

    }
    #endregion

    private void OnFactionMemberList(OperationResponse response)
    {
    }
}
