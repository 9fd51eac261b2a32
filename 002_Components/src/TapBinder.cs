/*
 * Button that opens a confirmation dialog through 视图_确认框 when clicked. Only on confirm does it
 * start a TapTap account bind through TaptapManager, passing the inspector flag 强制绑定.
 */
using Components.CommonUi.Scripts;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class TapBinder : MonoBehaviour
{
    public bool 强制绑定;
    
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
        视图_确认框.Instance.OpenConfirm("绑定TapTap", "该操作会将目标TapTap账号和当前的游戏账号绑定到一起。\n如果目标TapTap账号已经绑定了其他游戏账号，则会自动解绑之前的绑定关系。\n如果当前游戏账号已经绑定了TapTap账号，则会覆盖。\n确认要操作吗？", () =>
        {
            // This runs only inside the confirm callback, so cancelling the dialog starts no bind.
            TaptapManager.Instance.StartBindAsync(强制绑定);
        });
    }
}
