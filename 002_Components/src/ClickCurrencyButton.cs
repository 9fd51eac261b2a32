/*
 * On click, sets the target node of 视图_静态货币商店 and sends operation event 点击代币商店按钮 with the currency
 * code as a byte and the IsPlus flag.
 */
using Doozy.Engine.UI;
using Hope.Common.Code;
using System.ComponentModel.Design.Serialization;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ClickCurrencyButton : MonoBehaviour
{
    public CurrencyTypeCode Currency;
    public bool IsPlus;
    public string TargetNodeName;

    public void Join()
    {
        // The currency enum is cast to byte in the event payload.
        NetworkFactory.SendOperationEvent(Hope.Common.Code.OperationEventCode.点击代币商店按钮, new object[] {(byte)Currency, IsPlus});
    }

    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
        if (_button == null)
        {
            Debug.LogErrorFormat("JoinQQGroup 按钮不存在 {0}", this.gameObject.name);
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
        // A null or empty TargetNodeName falls back to "静态货币商店"; the node is set before Join sends
        // the event.
        if(!string.IsNullOrEmpty(TargetNodeName))
        {
            视图_静态货币商店.TargetNodeName = TargetNodeName;
        }else
        {
            视图_静态货币商店.TargetNodeName = "静态货币商店";
        }
        
        Join();
    }
}
