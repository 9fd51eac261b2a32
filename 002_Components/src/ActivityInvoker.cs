/*
 * Button helper that, on click, finds the first ActivityObject whose Name equals ActivityName
 * exactly and raises a ShowActivityDetail operation event carrying its id; an unknown name only
 * logs an error.
 */
using System.Linq;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ActivityInvoker : MonoBehaviour
{
    public string ActivityName;
    Button _button;
    void Awake()
    {
        _button = GetComponent<Button>();
        // Without a Button nothing is subscribed, so clicks are never handled.
        if (_button == null) return;
        _button.onClick.AddListener(OnClick);
    }

    void OnDestroy()
    {
        _button.onClick.RemoveAllListeners();
    }

    void OnClick()
    {
        var meta = MetaTable<ActivityObject>.ItemList.FirstOrDefault(p => p.Name == ActivityName);
        if (meta != null)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.ShowActivityDetail
                , meta.Id);
        }
        else
        {
            UnityEngine.Debug.LogErrorFormat("未找到活动:{0}",ActivityName);
        }
    }
}
