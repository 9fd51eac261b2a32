/*
 * Button that opens a TapTap scene by SceneId through TaptapManager. When SceneId is left empty,
 * it sends a TapTap bind operation event carrying the current Unionid instead.
 */
using Hope.Common.Code;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class TapSceneLoader : MonoBehaviour
{
    public string SceneId;

    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
        if (_button == null)
        {
            Debug.LogErrorFormat("TapSceneLoader 按钮不存在 {0}", gameObject.name);
            return;
        }

        _button.onClick.AddListener(OnClick);
    }

    private void OnDestroy()
    {
        _button.onClick.RemoveAllListeners();
    }

    private void OnClick()
    {
        // A null SceneId and an empty one both take the event path, so no scene load is tried.
        if (string.IsNullOrEmpty(SceneId))
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.S_TapTapBind,TaptapManager.Unionid);
            return;
        }
        TaptapManager.Instance.LoadTapSceneById(SceneId);
    }
}
