/*
 * Holds a faction's figures and the local member's own standing as bindable properties, filled
 * from server pushes. Listeners for the 帮派_帮派详情 and 帮派_事件记录 sub events are attached in OnEnable
 * and removed in OnDisable, so pushes are handled only while the component is enabled. OnShowStart
 * sends the 帮派_帮派详情 operation. When the sub event of that name arrives, its handler deserializes a
 * member dictionary and a faction dictionary into entities and copies their fields into the
 * properties. The event-log handler rebuilds EventLog from a list of strings. 脱离帮派 sends a leave
 * request and 捐献资金 opens the donation view.
 */
using System.Collections.Generic;
using System.Collections;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using UnityEngine;
using System.Globalization;
using Hope.Common.Protocol;

public class 视图_帮派内政 : BaseViewModel<视图_帮派内政>
{
    #region 数据

    private string _eventLog;
    public string EventLog
    {
        get { return _eventLog; }
        set
        {
            SetProperty(ref _eventLog, value, nameof(EventLog));
        }
    }
    private string _factionName;
    public string FactionName
    {
        get { return _factionName; }
        set
        {
            SetProperty(ref _factionName, value, nameof(FactionName));
        }
    }

    private byte _factionLevel;
    public byte FactionLevel
    {
        get { return _factionLevel; }
        set
        {
            SetProperty(ref _factionLevel, value, nameof(FactionLevel));
        }
    }

    private byte _joinedAmount;
    public byte JoinedAmount
    {
        get { return _joinedAmount; }
        set
        {
            SetProperty(ref _joinedAmount, value, nameof(JoinedAmount));
        }
    }

    private byte _maxAmount;
    public byte MaxAmount
    {
        get { return _maxAmount; }
        set
        {
            SetProperty(ref _maxAmount, value, nameof(MaxAmount));
        }
    }

    private int _factionBattleScore;
    public int FactionBattleScore
    {
        get { return _factionBattleScore; }
        set
        {
            SetProperty(ref _factionBattleScore, value, nameof(FactionBattleScore));
        }
    }

    private int _factionCost;
    public int FactionCost
    {
        get { return _factionCost; }
        set
        {
            SetProperty(ref _factionCost, value, nameof(FactionCost));
        }
    }

    private int _factionContribution;
    public int FactionContribution
    {
        get { return _factionContribution; }
        set
        {
            SetProperty(ref _factionContribution, value, nameof(FactionContribution));
        }
    }

    private FactionRoleType _myRole;
    public FactionRoleType MyRole
    {
        get { return _myRole; }
        set
        {
            SetProperty(ref _myRole, value, nameof(MyRole));
        }
    }

    private string _myCreatedAt;
    public string MyCreatedAt
    {
        get { return _myCreatedAt; }
        set
        {
            SetProperty(ref _myCreatedAt, value, nameof(MyCreatedAt));
        }
    }

    private int _myContribution;
    public int MyContribution
    {
        get { return _myContribution; }
        set
        {
            SetProperty(ref _myContribution, value, nameof(MyContribution));
        }
    }

    #endregion
    protected override void OnStart()
    {

    }
    private void OnEnable()
    {
        // Each listener added here is removed in OnDisable with the same code and handler, so the
        // two methods must stay matched whenever a subscription is added or renamed.
        NetworkFactory.AddSubEventListener(SubEventCode.帮派_帮派详情, 帮派_帮派详情);
        NetworkFactory.AddSubEventListener(SubEventCode.帮派_事件记录, On帮派_事件记录);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.帮派_帮派详情, 帮派_帮派详情);
        NetworkFactory.RemoveSubEventListener(SubEventCode.帮派_事件记录, On帮派_事件记录);
    }

    private void On帮派_事件记录(EventData response)
    {
        // The log arrives as a list under ParameterCode.Default. The foreach below casts each
        // entry to string, so a non-string entry throws InvalidCastException.
        response.Parameters.TryReadDic((byte)ParameterCode.Default, out IList _facEvents);

        // The log is cleared first so each push replaces it instead of appending to it. Entries
        // "a" and "b" give "a\nb\n", with a trailing newline.
        EventLog = "";
        foreach (string _string in _facEvents)
        {
            EventLog += _string + "\n";
        }
    }

    private void 帮派_帮派详情(EventData response)
    {
        // The member record sits under ParameterCode.Default and the faction record under key 2.
        // Each is deserialized into a fresh entity before any property is assigned.
        response.Parameters.TryReadDic((byte)ParameterCode.Default, out Dictionary<byte, object> memberdict);
        response.Parameters.TryReadDic((byte)2, out Dictionary<byte, object> facdict);

        var faction_member = new FactionMemberEntity();
        NetworkDataContract<FactionMemberEntity>.Deserialize(memberdict, faction_member);

        var faction = new FactionEntity();
        NetworkDataContract<FactionEntity>.Deserialize(facdict, faction);

        // Written to HeroManager so that code outside this view can read the member's faction id.
        HeroManager.FactionId = faction_member.FactionId;
        FactionName = faction.Name;
        FactionLevel = faction.Level;
        JoinedAmount = faction.JoinedAmount;
        MaxAmount = faction.MaxAmount;
        FactionBattleScore = faction.FactionBattleScore;
        FactionCost = faction.Cost;
        FactionContribution = faction.Contribution;
        MyRole = faction_member.Role;
        // Formatted with the invariant culture so the text does not change with the device's
        // regional settings.
        MyCreatedAt = faction_member.CreatedAt.ToString(CultureInfo.InvariantCulture);
        MyContribution = faction_member.Contribution;
    }

    public void 脱离帮派()
    {
        // The leave request carries only its operation code and an empty argument array.
        var args = new object[] { };
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派_脱离帮派, args);
    }

    public void 捐献资金()
    {
        视图_帮派_捐献资金.Show();
    }

    protected override void OnShowStart()
    {
        // The details are requested each time the view starts showing. The properties are filled
        // later, when the matching sub event reaches 帮派_帮派详情 above.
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
}
