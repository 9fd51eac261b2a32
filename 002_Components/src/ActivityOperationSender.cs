/*
 * Button helper that sends an activity menu invocation with the configured Code byte. A
 * VirtualActivityType other than 无 is sent directly as its byte value. With 无, the activity is
 * found by exact Name in the ActivityObject meta table, and an unknown name only logs an error.
 */
using System.Linq;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ActivityOperationSender : MonoBehaviour
{
    public VirtualActivityType ActivityId;
    public string ActivityName;
    public byte Code;
    
    Button _button;
    void Awake()
    {
        _button = GetComponent<Button>();
        if (_button == null) return;
        _button.onClick.AddListener(OnClick);
    }

    void OnDestroy()
    {
        _button.onClick.RemoveAllListeners();
    }

    void OnClick()
    {
        if (ActivityId != VirtualActivityType.无)
        {
            // The enum is narrowed to a byte, so its numeric value is what gets sent.
            NetworkFactory.InvokeActivityMenu((byte)ActivityId,Code);
        }
        else
        {
            var meta = MetaTable<ActivityObject>.ItemList.FirstOrDefault(p => p.Name == ActivityName);
            if (meta != null)
            {
                Debug.LogFormat("send activity operation {0},{1}",ActivityName,Code);
                NetworkFactory.InvokeActivityMenu(meta.Id,Code);
            }
            else
            {
                Debug.LogErrorFormat("未找到活动:{0},{1}",ActivityName,Code);
            }
        }
    }
}
