/*
 * View model for the battle screen that tracks the current round and an auto-battle toggle, both
 * raised through SetProperty. When a battle ends with auto battle on, it requests a new room, so
 * battles chain. The round resets to 1 after every battle end, and auto battle starts switched on.
 */
using UnityEngine.UI;using TMPro;
using Common;
using DG.Tweening;
using Doozy.Engine;
using Doozy.Engine.UI;
using UltimateJoystickSystem;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Bright;
using Doozy.Engine.Soundy;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

public class 重开_战斗界面 : BaseViewModel<重开_战斗界面>
{
  
    private bool _autoBattle;
    private int _round;

    private void OnEnable()
    {
        Message.AddListener<BattleStartMessage>(OnBattleStartMessage);
        Message.AddListener<BattleEndMessage>(OnBattleEndMessage);
        // Each listener is removed again in OnDisable, so a hidden view stops reacting.
        Message.AddListener<BattleRoundStageEvent>(OnRoundStageChanged);
    }

    private void OnDisable()
    {
        Message.RemoveListener<BattleStartMessage>(OnBattleStartMessage);
        Message.RemoveListener<BattleEndMessage>(OnBattleEndMessage);
        Message.RemoveListener<BattleRoundStageEvent>(OnRoundStageChanged);
    }

    public bool AutoBattle
    {
        get => _autoBattle;
        set => SetProperty(ref _autoBattle, value);
    }

    public int Round
    {
        get => _round;
        set => SetProperty(ref _round, value);
    }


    public void ToggleAutoBattle()
    {
        AutoBattle = !AutoBattle;
    }

    private void OnRoundStageChanged(BattleRoundStageEvent obj)
    {
        // Copies the round from every stage event, so the display follows the battle's own count.
        Round = obj.Round;
    }

    private void OnBattleStartMessage(BattleStartMessage obj)
    {
    }

    private void OnBattleEndMessage(BattleEndMessage obj)
    {
        if (AutoBattle)
        {
            // Same CreateRoom request as 模拟战斗 in GameManager3.
            NetworkFactory.SendOperationEvent(OperationEventCode.CreateRoom, (short)100);
        }
        // Reset after every battle end, whether or not auto battle is on.
        Round = 1;
    }


    protected override void OnStart()
    {
        // On by default, so battles repeat until ToggleAutoBattle turns it off.
        AutoBattle = true;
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
}
