/*
 * Persistent singleton behind the loading overlay. Static ShowMessage formats text into the bound
 * Message and shows the view, and Hide closes it and restores the default text; both do nothing
 * before an instance exists. RestartGame disconnects the network and reloads the scene at build
 * index 0.
 */
using Peppermint.DataBinding;
using UnityEngine;

public class LoadingViewModel : BindableMonoBehaviour
{
    public LocalGameSettings LocalGameSettings;

    private bool _isNewVersion;

    public bool IsNewVersion
    {
        get => _isNewVersion;
        set { SetProperty(ref _isNewVersion, value); }
    }

    public static LoadingViewModel Instance;

    private string _message;

    public string Message
    {
        get => _message;
        set { SetProperty(ref _message, value); }
    }

    private void OnEnable()
    {
        // Refreshed on every enable, not only once.
        IsNewVersion = LocalGameSettings.IsNewVersion();
    }

    private bool _hasError;

    public bool HasError
    {
        get => _hasError;
        set { SetProperty(ref _hasError, value); }
    }

    public Doozy.Engine.UI.UIView View;

    public void RestartGame()
    {
        if (NetworkFactory.Instance != null)
        {
            NetworkFactory.Instance.Disconnect();
        }
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(0);
    }

    private void Awake()
    {
        // The first instance survives scene loads and a later copy destroys its GameObject, so the
        // binding source is registered only once.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
            Message = "请稍后";
            BindingHelper.AddSource("LoadingViewModel",this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public static void ShowMessage(string msg,params object[] arg)
    {
        if (Instance != null)
        {
            Instance.Message = string.Format(msg,arg);
            Instance.View.Show();
        }
    }

    public static void Hide()
    {
        if (Instance != null)
        {
            Instance.View.Hide();
            Instance.Message = "请稍后";
        }
    }
}
