/*
 * Abstract base for battle instruction components. Subclasses implement OnInit and OnClickTarget,
 * and call SendAction and ShowSelectTarget to pass the player's choices to the 战斗界面 singleton.
 */
using Hope.Common.Model;
using MongoDB.Bson;
using UnityEngine;

public abstract class BattleInstruction : MonoBehaviour
{
    [HideInInspector]
    public BiOwner BiOwner;

    #region Unity

    public abstract void OnInit();
    public abstract void OnClickTarget(CombatSeat seat);

    #endregion Unity


    public void SendAction(string displayName, CombatSeat seat, BattleInstructionType instructionType, byte skillId, int propId = 0, ObjectId animalId = default)
    {
        // propId is narrowed to short, so values outside the short range wrap. animalId is an
        // empty ObjectId when the caller omits it.
        战斗界面.Instance.SendAction(displayName, seat, instructionType, skillId, (short)propId, animalId);
    }

    public void ShowSelectTarget(string nodeName, string title, string desc)
    {
        战斗界面.Instance.ShowSelectTargetNode(nodeName, title, desc);
    }
}
