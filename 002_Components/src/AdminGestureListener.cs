using Components.Battle.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Hope.Common.Code;
using I2.MiniJSON;

public class AdminGestureListener : MonoBehaviour
{
    
    // Start is called before the first frame update
    void Start()
    {
  
    }


    /// <summary>
    /// Swipe handlers; during a battle they return at once, otherwise they log only for managers
    /// and testers.
    /// </summary>
    public void 向上滑动()
    {
        if (BattleManager.IsBattleActive)
        {
            return;
        }

        // Everyone else gets no effect from the gesture.
        if (GameManager.IsGameManager || GameManager.IsGameTester)
        {
            Debug.LogFormat("向上滑动");
        }

    }

    public void 向下滑动()
    {
        if (BattleManager.IsBattleActive)
        {
            return;
        }

        if (GameManager.IsGameManager || GameManager.IsGameTester)
        {
            Debug.LogFormat("向下滑动");

        }
    }
}
