/*
 * A button that sends a parameterless operation named by Code. The name is parsed into
 * OperationEventCode on each click, so a Code that matches no member makes Enum.Parse throw and
 * nothing is sent.
 */
using Hope.Common.Code;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SubOperationSender: MonoBehaviour
{
    public string Code;
    
    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
        if(_button == null)
        {
            Debug.LogErrorFormat("帮助中心 按钮不存在 {0}", gameObject.name);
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
        // The parse is case-sensitive and also accepts a numeric string.
        var code = (OperationEventCode)System.Enum.Parse(typeof(OperationEventCode), Code);
        Debug.LogFormat("send sub operation {0}",code);
        NetworkFactory.SendOperationEvent(code);

    }

}
