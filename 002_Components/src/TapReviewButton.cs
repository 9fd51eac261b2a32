/*
 * Button that sends a TapTap review operation event through NetworkFactory when clicked, tagged
 * with the current TaptapManager.Unionid.
 */
using Hope.Common.Code;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class TapReviewButton : MonoBehaviour
{
    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
        if (_button == null)
        {
            Debug.LogErrorFormat("TapSceneLoader 按钮不存在 {0}", gameObject.name);
            return;
        }

        // OnDestroy clears every onClick listener, including any set in the inspector, not only
        // this one.
        _button.onClick.AddListener(OnClick);
    }

    private void OnDestroy()
    {
        _button.onClick.RemoveAllListeners();
    }

    private void OnClick()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.S_TapTapReview, TaptapManager.Unionid);
    }
}
