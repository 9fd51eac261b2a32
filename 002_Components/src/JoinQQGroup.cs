/*
 * Sends the 发送邮件 operation event to the server when the required Button on the same object is
 * clicked, by way of Join. Awake adds the click listener, and OnDestroy removes all of the
 * button's click listeners.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class JoinQQGroup : MonoBehaviour
{
    static AndroidJavaObject jo;
    private Button _button;

    public void Join()
    {
        NetworkFactory.SendOperationEvent(Hope.Common.Code.OperationEventCode.发送邮件);
    }

    void Awake()
    {
        _button = GetComponent<Button>();

        if (_button == null)
        {
            Debug.LogErrorFormat($"JoinQQGroup 按钮不存在 {gameObject.name}");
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
        Join();
    }
}
