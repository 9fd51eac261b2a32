/*
 * Makes its Button open 视图_帮助中心 at the Id set in the Inspector when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class 帮助中心 : MonoBehaviour
{
    public int Id;
    private Button _button;

    void Awake()
    {
        _button = GetComponent<Button>();
        if (_button == null)
        {
            Debug.LogErrorFormat("帮助中心 按钮不存在 {0}", gameObject.name);
            return;
        }

        _button.onClick.AddListener(OnClick);
    }

    void OnDestroy()
    {
        // RemoveAllListeners drops every listener added from script on this Button, not only
        // OnClick.
        _button.onClick.RemoveAllListeners();
    }

    void OnClick()
    {
        Debug.LogFormat("----- " + Id);
        视图_帮助中心.Show(Id);
    }
}
