/*
 * Button that shows every Doozy UIView registered under the configured category name and view name
 * when clicked.
 */
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 点击带这个脚本的按钮会跳转指定页面
/// </summary>
[RequireComponent(typeof(Button))]
public class UiViewLoader : MonoBehaviour
{
    public string CategoryName;
    public string ViewName;
    
    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
        if (_button == null)
        {
            Debug.LogErrorFormat("帮助中心 按钮不存在 {0}", gameObject.name);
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
        // Every matching view is shown, not just the first; if none match, the click does nothing
        // and nothing is logged.
        var views = UIView.GetViews(CategoryName, ViewName);
        foreach (var view in views)
        {
            view.Show(true);
        }
    }
}
