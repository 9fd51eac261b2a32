/*
 * Exposes parameterless methods that play each animation on the assigned CharacterModel.
 */
using UnityEngine;

public class DebugAnimation : MonoBehaviour
{
    public CharacterModel Model;

    public void 攻击()
    {
        Model.PlayAttack();
    }
    
    public void 被攻击()
    {
        // Passing false makes the damage clip end in idle, not death.
        Model.PlayDamage(false);
    }

    public void 死亡()
    {
        Model.SwitchDie();
    }

    public void 站立()
    {
        Model.SwitchIdle();
    }

    public void 跑步()
    {
        Model.SwitchWalk();
    }
}
