/*
 * Hides a Target object once the server reports that every listed alert type was already clicked.
 * A click on the button hides Target and reports AlertType unless that type is already known. Each
 * received list is added to _alertTypes and the check runs again, as it also does on every enable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

[RequireComponent(typeof(Button))]
public class 红点控制器 : MonoBehaviour
{
    public GameObject Target;
    public RedAlertType AlertType;
    public List<RedAlertType> AlertTypeList;
    private List<RedAlertType> _alertTypes = new List<RedAlertType>();
    private Button _button;

    void OnEnable()
    {
        Debug.LogFormat("红点控制器 enable");
        UpdateStatus();
    }

    void On红点_今日已点击列表(EventData response)
    {
        GameUtils.TryReadDic<IList>((Dictionary<byte, object>)response.Parameters, 1, out var alerts);
        // Entries build up across events and may repeat; nothing here clears them.
        foreach (RedAlertType redAlertType in alerts)
        {
            _alertTypes.Add(redAlertType);
        }

        UpdateStatus();
    }

    private void UpdateStatus()
    {
        // Target is hidden only when every entry of AlertTypeList is in _alertTypes, so an empty
        // list hides it at once. Example: with A and B listed but only A received, Target stays
        // shown. This method never shows Target again.
        bool isShow = true;
        foreach (RedAlertType alertTypeItem in AlertTypeList)
        {
            if (!_alertTypes.Contains(alertTypeItem))
            {
                isShow = false;
            }
        }

        if (isShow)
        {
            Target.SetActive(false);
        }
    }

    void Awake()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.红点_今日已点击列表, On红点_今日已点击列表);

        _button = GetComponent<Button>();
        if (_button == null)
        {
            Debug.LogErrorFormat("帮助中心 按钮不存在 {0}", gameObject.name);
            return;
        }

        _button.onClick.AddListener(OnClick);
    }

    void Start()
    {
    }

    void OnClick()
    {
        Target.SetActive(false);
        if (!_alertTypes.Contains(AlertType))
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.玩家点击了红点, (byte)AlertType);
        }
    }

    void OnDestroy()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.红点_今日已点击列表, On红点_今日已点击列表);
    }
}
