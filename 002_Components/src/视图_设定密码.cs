/*
 * A view model for a form that sends a username and three password fields to the API server's
 * account update endpoint. Showing it fills Username from the saved "Nickname" preference. 确认修改
 * starts the UpdateAccount coroutine with the current token. The finished request goes to
 * NetworkFactory.PostRequest, whose callback refreshes the main view and level with the parsed
 * response, then hides this view.
 */
using System.Collections;
using Components.IPL.Scripts;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class 视图_设定密码 : BaseViewModel<视图_设定密码>
{
	private string _username;

	private string _password;

	private string _password1;

	private string _password2;

	public string Username
	{
		get
		{
			return _username;
		}
		set
		{
			SetProperty<string>(ref _username, value, "Username");
		}
	}

	public string Password
	{
		get
		{
			return _password;
		}
		set
		{
			SetProperty<string>(ref _password, value, "Password");
		}
	}

	public string Password1
	{
		get
		{
			return _password1;
		}
		set
		{
			SetProperty<string>(ref _password1, value, "Password1");
		}
	}

	public string Password2
	{
		get
		{
			return _password2;
		}
		set
		{
			SetProperty<string>(ref _password2, value, "Password2");
		}
	}

	protected override void OnStart()
	{
	}

	protected override void OnShowStart()
	{
		// Falls back to an empty string when no nickname has been saved.
		Username = PlayerPrefs.GetString("Nickname", "");
	}

	protected override void OnShowFinished()
	{
	}

	protected override void OnHideStart()
	{
	}

	protected override void OnHideFinished()
	{
	}

	public static void Show()
	{
		Instance.View.Show(true);
	}

	public void 确认修改()
	{
		Debug.LogFormat("确认修改 {0}", GameManager.UserId);
		StartCoroutine(UpdateAccount(GameManager.Token));
	}

	private IEnumerator UpdateAccount(string access_token)
	{
		string url = GameManager.Settings.ApiServer + "/account/update";
		Debug.LogFormat("url is " + url);
		WWWForm form = new WWWForm();
		// Null fields are sent as empty strings, so the form always carries all four keys.
		form.AddField("username", Username ?? "");
		form.AddField("password", Password ?? "");
		form.AddField("password1", Password1 ?? "");
		form.AddField("password2", Password2 ?? "");
		UnityWebRequest webRequestUser = UnityWebRequest.Post(url, form);
		webRequestUser.SetRequestHeader("Authorization", "Bearer " + access_token);
		webRequestUser.SetRequestHeader("Accept", "application/json");
		// Waits for the request to finish before its response is handed on.
		yield return webRequestUser.SendWebRequest();
		NetworkFactory.PostRequest(webRequestUser, "更新用户信息失败", delegate(string str)
		{
			// The response body is parsed as a login response and passed to the main view before
			// the level is told and this view hides.
			DiscuzLoginResponse discuzLoginResponse = JsonConvert.DeserializeObject<DiscuzLoginResponse>(str);
			BaseViewModel<视图_主页默认界面>.Instance.OnUserLoginSuccess(discuzLoginResponse);
			Level1_IPL.Instance.OnUserLogin();
			View.Hide(true);
			TopMessageViewModel.Show("恭喜更新成功");
		});
	}
}
