/*
 * Asks an Android Java object to start a WeChat login. When a login code comes back through
 * OnAgreeLogin, a coroutine sends it to the server's /oauth/wechat/user endpoint. On success it
 * hides the login view and passes the deserialized response to the home view model. Awake
 * publishes the component as the static Instance.
 */
using System;
using System.Collections;

using Doozy.Engine.UI;
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class LoginController : MonoBehaviour
{
    public static LoginController Instance;
    private AndroidJavaObject jo;

    private void Awake()
    {
        Instance = this;
    }

    public void AndroidLogin()
    {
        // The using block disposes the Java object right after the call, so afterwards jo refers
        // to a disposed object.
        using (jo = new AndroidJavaObject("com.dalravan.game.pay.LoginMainActivity"))
        {
            jo.Call("WeixinLogin");
        }
    }

    public void OnAgreeLogin(string code)
    {
        Debug.Log("code received");
        StartCoroutine(PostLogin(code));
    }

    private IEnumerator PostLogin(string code)
    {
        var webRequest =
            UnityWebRequest.Get(GameManager.Settings.ApiServer + "/oauth/wechat/user" + "?code=" + code);
        yield return webRequest.SendWebRequest();
        // NetworkFactory.PostRequest gets the finished request, a default error message and a
        // callback that receives the response text.
        NetworkFactory.PostRequest(webRequest, defaultErrorMessage: "微信登录失败", callback: (str) =>
        {
            BaseViewModel<视图_用户登录>.Instance.View.Hide(true);

            var response = JsonConvert.DeserializeObject<DiscuzLoginResponse>(str);
            BaseViewModel<视图_主页默认界面>.Instance.OnUserLoginSuccess(response);
        });
    }

    public static event Action OnLoginSuccess;

    public void LoginCallBack(string msg)
    {
        Debug.LogFormat("ios login call back : " + msg);
    }
}
