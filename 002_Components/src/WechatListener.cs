/*
 * Handles string callbacks by logging each code and reacting to it. A pay code of 0 requests the
 * purchase status and refreshes the market category list, and a login code is passed to
 * LoginController.OnAgreeLogin. A share code of 0 shows a success message.
 */
using UnityEngine;

public class WechatListener : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void message(string str)
    {
        Debug.LogFormat("message debug:" + str);
    }

    public  void OnWxPayResponse(string code)
    {
        Debug.LogFormat("OnWxPayResponse "+code);
        // A non-numeric code fails TryParse and is treated the same as a non-zero one.
        if (int.TryParse(code, out var result) && result == 0)
        {
            NetworkFactory.SendOperationEvent(Hope.Common.Code.OperationEventCode.GetPurchaseStatus);
            视图_集市_商品列表.ClickCategory();  
        }
       
    }
    public void OnWxLoginResponse(string code){
        Debug.LogFormat("OnWxLoginResponse "+code);
        LoginController.Instance.OnAgreeLogin(code);  
      
    }

    public  void OnWxShareResponse(string code)
    {
        Debug.LogFormat("OnWxShareResponse "+code);
        if (int.TryParse(code, out var result) && result == 0)
        {
           Components.IPL.Scripts.TopMessageViewModel.Show("分享成功");  
        }
        // Sent on every share response, whether or not it succeeded.
        NetworkFactory.SendOperationEvent(Hope.Common.Code.OperationEventCode.ShareCallback);
    }
}
