using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class GuideButton : MonoBehaviour
{
    public short GuideId;
    private Button _button;


    private void Awake()
    {
        Debug.LogFormat("GuideButton ****** GuideButton Awake **** {0}", gameObject.name);

        // GuideManager.Instance must exist before this Awake. Registration happens even if the
        // Button check below fails.
        GuideManager.Instance.ButtonRegister(this);

        _button = GetComponent<Button>();
        if (_button == null)
        {
            Debug.LogErrorFormat("帮助中心 按钮不存在 {0}", gameObject.name);
            return;
        }
        _button.onClick.AddListener(OnClick);
    }

    private void Start()
    {
        Debug.LogFormat("GuideButton ****** GuideButton Start **** {0}", gameObject.name);

    }

    private void OnDestroy()
    {
        // RemoveAllListeners also drops listeners added elsewhere, not just OnClick.
        _button.onClick.RemoveAllListeners();
    }

    private void OnClick()
    {
        GuideManager.Instance.我知道了();
    }
}
