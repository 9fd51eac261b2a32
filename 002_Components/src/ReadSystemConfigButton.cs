/*
 * A button that sends a ViewSystemConfig operation through NetworkFactory when clicked, with its
 * Id as the only argument. The click listener is added in Awake and all listeners are removed in
 * OnDestroy.
 */
using Hope.Common.Code;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ReadSystemConfigButton: MonoBehaviour
{
    /// <summary>
    /// Set in the inspector and sent unchanged as the operation's single parameter.
    /// </summary>
    public int Id;

    private Button _button;
    public void Join()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.ViewSystemConfig, new object[] { Id});
    }

    private void Awake()
    {
        _button = GetComponent<Button>();
        if(_button == null)
        {
            Debug.LogErrorFormat("ReadSystemConfigButton 按钮不存在 {0}", gameObject.name);
        }
        else
        {
            _button.onClick.AddListener(OnClick);
        }
    }

    private void OnDestroy()
    {
        _button.onClick.RemoveAllListeners();
    }

    private void OnClick()
    {
        Join();
    }
}
