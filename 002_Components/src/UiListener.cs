/*
 * Swaps the Dock graph node when the HUD shows or hides, and does nothing until Level3_IPL reports
 * Ready. Showing loads the battle sidebar or the non-battle sidebar depending on battle state.
 * Hiding loads an empty node, but only outside battle.
 */
using Components.IPL.Scripts;
using UnityEngine;
using Components.Battle.Scripts;

public class UiListener: MonoBehaviour
{

    public void OnHudShow()
    {
        if (Level3_IPL.Instance.Ready == false)
        {
            return;
        }
        
        if (BattleManager.IsBattleActive)
        {
            GraphNodeLoader.LoadNode("Dock", "战斗边栏");
        }
        else
        {
            GraphNodeLoader.LoadNode("Dock", "非战斗边栏");
        }
    }

    public void OnHudHide()
    {
        // During battle the sidebar is kept when the HUD hides.
        if (Level3_IPL.Instance.Ready == false || BattleManager.IsBattleActive)
        {
            return;
        }
        Debug.LogFormat("------- on hud hide " + BattleManager.IsBattleActive);
        GraphNodeLoader.LoadNode("Dock", "空节点");
    }
}
