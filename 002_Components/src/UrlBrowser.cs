/*
 * A button that opens Url with Application.OpenURL on click; the listener is added in Awake and
 * all listeners are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UrlBrowser: MonoBehaviour
{
    public string Url;
    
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
        Application.OpenURL(Url);
    }

}
