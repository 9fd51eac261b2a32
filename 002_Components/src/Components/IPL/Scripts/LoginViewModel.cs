/*
 * Handles account login for the home screen. Login posts the entered credentials to the token
 * endpoint as a password grant. GetUserInfo then uses the returned access token to fetch the user
 * record. On success the token, id, nickname and head image URL are saved to PlayerPrefs, the
 * login view is hidden and the home screen refreshes its login state. An HTTP or network error is
 * shown as a top message and hides the loading indicator. OnLoginSuccess stores the same keys for
 * a login completed elsewhere, and LoginUser1 and LoginUser2 set a fixed id without any request.
 */
using System.Collections;
using Doozy.Engine.UI;
using Hope.Common.Protocol;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Components.IPL.Scripts
{
    public class LoginViewModel : BindableMonoBehaviour
    {
        public static LoginViewModel Instance;
        /// <summary>
        /// Set by the test logins and after a successful user lookup; OnLoginSuccess leaves it
        /// unchanged.
        /// </summary>
        public int UserId { get; set; }
        
        private ICommand _loginCommand;
        public ICommand LoginCommand
        {
            get => _loginCommand;
            set => SetProperty(ref _loginCommand, value);
        }
        private ICommand _registerCommand;
        public ICommand RegisterCommand
        {
            get => _registerCommand;
            set => SetProperty(ref _registerCommand, value);
        }
        
        public InputField Username;
        public InputField Password;
        public GameObject Loading;

        private void Awake()
        {
            Instance = this;
        }
        
        private void Start()
        {
            BindingHelper.AddSource("LoginViewModel", this);
        }
        
        private void Login()
        {
            GameLog.Info("login with {0}", Username.text);
            // The indicator stays visible until PostLogin or GetUserInfo hides it.
            Loading.SetActive(true);
            StartCoroutine(PostLogin(Username.text, Password.text));
        }

        

        public void LoginUser1()
        {
            var name = "testuser1";
            UserId = 1;
            TopMessageViewModel.Show("欢迎" + name);
            UIView.HideView("GamePanel","login");
        }
        
        public void LoginUser2()
        {
            var name = "testuser2";
            UserId = 2;
            TopMessageViewModel.Show("欢迎" + name);
            UIView.HideView("GamePanel","login");
        }

        private static void Register()
        {
            TopMessageViewModel.Show("暂不支持新用户注册,请联系管理员要账号");
        }

        public void TestPost()
        {
            // Returns early when an access_token key is already stored; otherwise it posts empty
            // credentials.
            if (PlayerPrefs.HasKey("access_token"))
            {
                Debug.LogFormat("已经登录了");
                return;
            }
            
            StartCoroutine(PostLogin("", ""));
        }
        
        IEnumerator PostLogin(string username, string password)
        {
            var formData = new WWWForm();
            formData.AddField("grant_type", "password");
            formData.AddField("username", username);
            formData.AddField("password", password);
            formData.AddField("client_id", "YOUR_CLIENT_ID");
            formData.AddField("client_secret", "YOUR_CLIENT_SECRET");
            
            UnityWebRequest webRequest = UnityWebRequest.Post(GameManager.Settings.ApiServer + "/oauth/token", formData);

            yield return webRequest.SendWebRequest();

            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                OnLoginFailed(webRequest.error);
                Loading.SetActive(false);
                // Stops here, so no user lookup is attempted without a token.
                yield break;
            }
            
            var result = JsonUtility.FromJson<AuthToken>(webRequest.downloadHandler.text);
            // Waiting on the nested coroutine keeps the token request and the user request in
            // sequence.
            yield return StartCoroutine(GetUserInfo(result));
        }

        IEnumerator GetUserInfo(AuthToken at)
        {
            var webRequestUser = UnityWebRequest.Get(GameManager.Settings.ApiServer + "/api/user");
            // The access token from the first request authorises this one as a bearer header.
            webRequestUser.SetRequestHeader("Authorization", "Bearer " + at.access_token);
            webRequestUser.SetRequestHeader("Accept", "application/json");
            yield return webRequestUser.SendWebRequest();

            if (webRequestUser.isHttpError || webRequestUser.isNetworkError)
            {
                OnLoginFailed(webRequestUser.error);
            }
            else
            {
                var userRet = JsonUtility.FromJson<UserInfo>(webRequestUser.downloadHandler.text);
                UserId = userRet.id;
                // Saved under the same keys as in OnLoginSuccess, so both login paths leave the
                // same stored state.
                PlayerPrefs.SetString("Token", at.access_token);
                PlayerPrefs.SetInt("UserId", userRet.id);
                PlayerPrefs.SetString("Nickname", userRet.nickname);
                PlayerPrefs.SetString("Headimgurl", userRet.headimgurl);
                TopMessageViewModel.Show("欢迎回来" + userRet.nickname);
                UIView.HideView("GamePanel","login");
                HomeMainViewModel.Instance.RefreshHome();
            }
            // Runs on both outcomes and hides the indicator shown by Login.
            Loading.SetActive(false);
        }

        public void OnLoginSuccess(string token, WechatObject userInfo)
        {
            PlayerPrefs.SetString("Token", token);
            PlayerPrefs.SetInt("UserId", userInfo.user_id);
            PlayerPrefs.SetString("Nickname", userInfo.nickname);
            PlayerPrefs.SetString("Headimgurl", userInfo.headimgurl);
            TopMessageViewModel.Show("欢迎回来" + userInfo.nickname);
            
            // Unlike GetUserInfo, this path neither hides the login view nor sets UserId.
            HomeMainViewModel.Instance.RefreshHome();
        }

        private void OnLoginFailed(string error)
        {
            TopMessageViewModel.Show(error);
        }
    }

    /// <summary>
    /// Field names match the token response's JSON keys, which JsonUtility maps by name.
    /// </summary>
    public class AuthToken
    {
        public string token_type;
        public string expires_in;
        public string access_token;
        public string refresh_token;
    }

    /// <summary>
    /// Fields mirror the user endpoint's JSON keys; only id, nickname and headimgurl are read here.
    /// </summary>
    public class UserInfo
    {
        public int id;
        public string name;
        public string email;
        public string email_verified_at;
        public string created_at;
        public string updated_at;
        public string nickname;
        public string headimgurl;
    }

}
