/*
 * Test helpers. TestBind projects trans through mCamera to screen space, converts that point into
 * textRect's parent space using uiCamera, and sets it as textRect's anchored position. TestAttack
 * plays Model's attack.
 */
using UnityEngine;

/// <summary>
/// 绑定其他的SceenObject（暂时没用到）
/// </summary>
public class TestUiBind: MonoBehaviour
{
    public Transform trans;
    public RectTransform textRect;
    public Camera mCamera;
    public Camera uiCamera;
    
    public CharacterModel Model;
    
    public void TestBind()
    {
        Debug.LogFormat("tran position is {0}", trans.position);  
        var position = mCamera.WorldToScreenPoint(trans.position);
        Debug.LogFormat("screen point is {0}", position);

        // The point is taken in the parent's local space, the space in which textRect is
        // positioned.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(textRect.parent.GetComponent<RectTransform>() , position, uiCamera, out var uiPoint);
        Debug.LogFormat("p is {0}", uiPoint);  
        textRect.anchoredPosition = uiPoint;
    }


    public void TestAttack()
    {
        Model.PlayAttack();
    }
}
