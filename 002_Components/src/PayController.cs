/*
 * Passes a prepared payment order's prepay id, package, nonce, timestamp and signature to an
 * Android Java object's WeixinPay method. It also logs the payment result code and unified-order
 * responses. Awake sets the static Instance.
 */
using Components.Responses;

using UnityEngine;
using UnityEngine.SceneManagement;

public class PayController : MonoBehaviour
{
    public static PayController Instance;

    private static AndroidJavaObject jo;

    private void Awake()
    {
        Instance = this;
    }

    public void 唤起安卓微信支付(string prepayid, string package, string noncestr, string timestamp, string sign)
    {
        using (jo = new AndroidJavaObject("com.dalravan.game.pay.MainActivity"))
        {
            jo.Call("WeixinPay", prepayid, package, noncestr, timestamp, sign);
        }
    }

    public void PayUnifiedOrder(int orderItemId)
    {
    }

    public void OnPayEnd(string code)
    {
        Debug.LogFormat("------ OnPayEnd " + code);
        // ToByte throws FormatException for non-numeric text and OverflowException outside 0 to
        // 255, for example "256".
        System.Convert.ToByte(code);
    }

    public static void UnifiedOrderResponse(PayUnifiedOrderResponse response)
    {
        Debug.LogFormat("UnifiedOrderResponse " + response.PrepayId);
    }
}
