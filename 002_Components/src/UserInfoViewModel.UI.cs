/*
 * Exposes the stored username to bindings under "UserInfoViewModel". Logout clears the stored
 * token and user id and then sends the home graph to the "登录" node.
 */
using Peppermint.DataBinding;
using UnityEngine;

public class UserInfoViewModel : BindableMonoBehaviour
{
    public static UserInfoViewModel Instance;

    private string _username;
    public string Username
    {
        get => _username;
        set => SetProperty(ref _username, value);
    }

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        BindingHelper.AddSource("UserInfoViewModel", this);
    }

    public void OnShow()
    {
        Username = PlayerPrefs.GetString("Username");
    }

    public void Logout()
    {
        // The message is shown only when IsLogin is set, but the keys are cleared and navigation
        // happens in either case.
        if (GameManager.IsLogin)
        {
            Components.IPL.Scripts.TopMessageViewModel.Show("当前账号已经退出了登录");
        }

        PlayerPrefs.DeleteKey("Token");
        PlayerPrefs.DeleteKey("UserId");
        Components.IPL.Scripts.HomeMainViewModel.Instance.Graph.GoToNodeByName("登录");
    }
}
