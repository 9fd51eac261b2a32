/*
 * Controls the battle screen through one static Instance and bindable properties. Awake subscribes
 * to the battle start, battle end, input stage, battle video and round stage messages and to the
 * server speed sub-event; OnDestroy removes each one. The handlers move the "战斗" graph between
 * nodes such as "无指令", "自动战斗" and the manual instruction nodes. An action stage starts a countdown
 * that ticks once per second. A click on a target either goes to BI or becomes a physical attack.
 * SendAction turns a chosen seat into a unit id and sends it to the server.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using Components.Battle.Scripts;

public class 战斗界面 : BindableMonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake replaces any earlier one.
    /// </summary>
    public static 战斗界面 Instance;

    private byte _speed = 1;
    private BattleClientBehaviorTypeCode _actionType = BattleClientBehaviorTypeCode.Continue_Next;
    private string _actionName;
    private string _actionDesc;
    private short _round;
    private byte _second;
    private ClientBattleType _clientBattleType;
    private bool _battleStarted;
    private bool _isWaitInput;

    /// <summary>
    /// 战斗指令
    /// </summary>
    [HideInInspector] public BattleInstruction BI;

    private object _functionId;
    private BattleUnitId _targetUnitId;
    public InputStageTypeCode inputStageTypeCode;

    void Awake()
    {
        Instance = this;
        Message.AddListener<BattleStartMessage>(OnBattleStart);
        Message.AddListener<BattleEndMessage>(OnBattleEnd);
        Message.AddListener<BattleInputStageEvent>(OnInputStageChanged);
        Message.AddListener<BattleVideoEvent>(OnReceiveVideo);
        Message.AddListener<BattleRoundStageEvent>(OnRoundStageChanged);
        
        NetworkFactory.AddSubEventListener(SubEventCode.战斗加速, On战斗加速);
    }

    void OnDestroy()
    {
        Message.RemoveListener<BattleStartMessage>(OnBattleStart);
        Message.RemoveListener<BattleEndMessage>(OnBattleEnd);
        Message.RemoveListener<BattleInputStageEvent>(OnInputStageChanged);
        Message.RemoveListener<BattleVideoEvent>(OnReceiveVideo);
        Message.RemoveListener<BattleRoundStageEvent>(OnRoundStageChanged);
        
        NetworkFactory.RemoveSubEventListener(SubEventCode.战斗加速, On战斗加速);
    }
    
    
    private void On战斗加速(EventData response)
    {
        // The speed is read from key 1. UpdateSpeed then clamps it, so 0 or anything above 3 ends
        // up as 1.
        GameUtils.TryReadDic<byte>((Dictionary<byte, object>)response.Parameters, 1, out var speed);
        Speed = speed;
        UpdateSpeed();
    }

    public byte Speed
    {
        get => _speed;
        set => SetProperty(ref _speed, value);
    }

    public string ActionName
    {
        get => _actionName;
        set => SetProperty(ref _actionName, value);
    }

    public string ActionDesc
    {
        get => _actionDesc;
        set => SetProperty(ref _actionDesc, value);
    }

    public short Round
    {
        get => _round;
        set => SetProperty(ref _round, value);
    }

    public byte Second
    {
        get => _second;
        set => SetProperty(ref _second, value);
    }

    public ClientBattleType ClientBattleType
    {
        get => _clientBattleType;
        set => SetProperty(ref _clientBattleType, value);
    }

    public bool BattleStarted
    {
        get => _battleStarted;
        set => SetProperty(ref _battleStarted, value);
    }

    public bool IsWaitInput
    {
        get => _isWaitInput;
        set => SetProperty(ref _isWaitInput, value);
    }


    void Start()
    {
        BindingHelper.AddSource(nameof(战斗界面), this);
    }

    private void OnInputStageChanged(BattleInputStageEvent obj)
    {
        inputStageTypeCode = obj.Stage;
        // With auto off, any stage other than SingleMode or TeamMode leaves the current node as it
        // is.
        if (视图_战斗_自动指令.Instance.IsEnableAuto == false)
        {
            if (inputStageTypeCode == InputStageTypeCode.SingleMode)
            {
                Debug.LogFormat("------- 输入状态更新 人物手动指令 " + inputStageTypeCode);
                
                
                GoToNode("人物手动指令");
            }
            else if (inputStageTypeCode == InputStageTypeCode.TeamMode)
            {
                GoToNode("武将手动指令");
            }
        }
        else
        {
            视图_战斗_自动指令.Instance.EnableAuto();
        }
    }

    private void OnReceiveVideo(BattleVideoEvent obj)
    {
        IsWaitInput = false;
        // Example: a 实时战斗 battle that has started goes to "自动战斗". Any other type, or a battle not
        // yet started, goes to "无指令".
        if (ClientBattleType == ClientBattleType.实时战斗 && BattleStarted == true)
        {
            GoToNode("自动战斗");
        }
        else
        {
            GoToNode("无指令");
        }
    }

    private void OnRoundStageChanged(BattleRoundStageEvent obj)
    {
        Debug.LogFormat("--- OnRoundStageChanged " + obj.Round);
        Round = obj.Round;

        if (obj.Stage == RoundStageTypeCode.ActionStage)
        {
            IsWaitInput = true;
            // Stopping coroutines first keeps an earlier round's CountDown from decrementing
            // Second alongside the new one.
            StopAllCoroutines();
            Second = obj.Timer;
            StartCoroutine(CountDown());
        }
        else
        {
            IsWaitInput = false;
        }
    }

    public void 战斗加速()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.战斗加速, this.Speed);
    }

    private void UpdateSpeed()
    {
        // Only 1, 2 and 3 are accepted. Any other value is written back as 1 through the property
        // before it becomes the time scale.
        if (Speed < 1 || Speed > 3)
        {
            Speed = 1;
        }

        //加速战斗
        Time.timeScale = Speed;
    }

    private void OnBattleStart(BattleStartMessage message)
    {
        UpdateSpeed();
        
        BattleStarted = true;
        // A 实时战斗 battle keeps its current node at start; every other type shows "无指令".
        if (ClientBattleType != ClientBattleType.实时战斗)
        {
            GoToNode("无指令");
        }
    }

    private void OnBattleEnd(BattleEndMessage message)
    {
        //时间停止缩放
        Time.timeScale = 1;
        // The time scale goes back to 1 first, so a speed-up never outlasts the battle. Clearing
        // BattleStarted also ends a running CountDown at its next check.
        BattleStarted = false;
        IsWaitInput = false;
        
        视图_战斗_自动指令.Instance.StopAllCoroutines();
    }

    public void SetBI(BattleInstruction bi, BiOwner biOwner)
    {
        BI = bi;
        BI.BiOwner = biOwner;
        BI.OnInit();
    }

    public void SetFunctionId(object fid)
    {
    }

    public void SetTarget(BattleUnitId id)
    {
    }

    public void SendAction(string displayName, CombatSeat seat, BattleInstructionType instructionType, byte skillId,
        short propId,
        ObjectId animalId)
    {
        视图_战斗_自动指令.Instance.SaveAction(displayName, seat, instructionType, skillId, propId);

        var uid = BattleUnitId.Nil;

        if (seat != null)
        {
            uid.Order = seat.Order;
            uid.Row = seat.Row;

            // Seats are relative to the screen. A 友方 seat maps to BattleManager.HeroCamp and any
            // other seat to the opposite camp. Example: with HeroCamp LeftCamp, an enemy seat
            // gives RightCamp with that seat's row and order.
            if (seat.ScreenCamp == BattleScreenCamp.友方)
            {
                uid.Camp = BattleManager.HeroCamp;
            }
            else
            {
                if (BattleManager.HeroCamp == BattleCamp.LeftCamp)
                {
                    uid.Camp = BattleCamp.RightCamp;
                }
                else
                {
                    uid.Camp = BattleCamp.LeftCamp;
                }
            }
        }
        else
        {
            // Without a seat, the target is the opposite camp at the fixed row 八十步 and order 三.
            if (BattleManager.HeroCamp == BattleCamp.LeftCamp)
            {
                uid.Camp = BattleCamp.RightCamp;
            }
            else
            {
                uid.Camp = BattleCamp.LeftCamp;
            }

            uid.Row = BattleRow.八十步;
            uid.Order = BattleUnitOrder.三;
        }


        NetworkFactory.SendOperationEvent(OperationEventCode.战斗指令, instructionType, uid, skillId, propId, animalId);
        // BI is cleared after sending, so the next OnClickTarget takes the physical attack path
        // unless a new BI is set.
        BI = null;

        GoToNode("自动战斗");
    }

    public void ShowSelectTargetNode(string nodeName, string actionName, string actionDesc)
    {
        GraphNodeLoader.LoadNode("战斗", nodeName);
        ActionName = actionName;
        ActionDesc = actionDesc;
    }

    public void GoToNode(string nodeName)
    {
        // ShowSelectTargetNode calls LoadNode, while this calls LoadNodeNoReset on the same "战斗"
        // graph.
        GraphNodeLoader.LoadNodeNoReset("战斗", nodeName);
    }

    public void OnClickTarget(CombatSeat seat)
    {
        if (视图_战斗_自动指令.Instance.IsEnableAuto == true)
        {
            Debug.LogFormat("自动模式下禁止点击");
            return;
        }

        // With no BI, a click sends "物理攻击" with skill 0, prop 0 and ObjectId.Empty. It does so
        // only when the meta table holds an entry with that SkillName; otherwise the click does
        // nothing.
        if (BI != null)
        {
            BI.OnClickTarget(seat);
        }
        else if (MetaTable<BattleInstructionObject>.ItemList.FirstOrDefault(p => p.SkillName == "物理攻击") != null)
        {
            SendAction("物理攻击", seat, BattleInstructionType.PhysicalAttack, 0, 0, ObjectId.Empty);
        }
    }

    IEnumerator CountDown()
    {
        // Example: a Timer of 3 counts down 3, 2, 1, 0 over three waits. The loop also stops as
        // soon as BattleStarted turns false.
        while (Second > 0)
        {
            if (!BattleStarted)
            {
                yield break;
            }

            // WaitForSeconds uses scaled time, so with Time.timeScale at 3 each step lasts about a
            // third of a real second.
            yield return new WaitForSeconds(1);

            // Second can change during the wait, and this check keeps the byte from wrapping from
            // 0 to 255.
            if (Second > 0)
            {
                Second--;
            }
        }
    }

    public void EndBattle()
    {
        NetworkFactory.SendOperation(OperationCode.EndBattle);
    }

    public void CancelBI()
    {
        BI = null;
    }

    public void 退出观战()
    {
        Debug.LogFormat("点击了退出观战");
        NetworkFactory.SendOperationEvent(OperationEventCode.观战角色退出);
    }
}
