/*
 * Drives a client update panel. A server event with update text, a URL and a client id stores them
 * and loads the panel's node. From there the user can update through TapCommon, open an iOS
 * download address, or download and install an Android package. The Android path runs
 * DownloadAsync and UpdateProgress as coroutines that share _webRequest and the Downloading flag,
 * with sizes reported in megabytes via GetMbSize. Showing the panel fills the version strings and
 * starts a HEAD request for the package size.
 */
using System.Collections;
using Hope.Common;
using Hope.Common.Code;
using UnityEngine;
using UnityEngine.Networking;
using Peppermint.DataBinding;
using System.IO;
using System;
using ExitGames.Client.Photon;
using System.Threading.Tasks;
using TapTap.Common;

public class 视图_客户端更新 : BaseViewModel<视图_客户端更新>
{
    private string _content;
    private string _appId;
    private string _url;

    public string Content { get => _content; set => SetProperty(ref _content, value); }

    public string Url { get => _url; set => SetProperty(ref _url, value); }

    public enum Platform : byte
    {
        安卓,
        苹果
    }

    private Platform _currentPlatform;
    private string _oldVersion;
    private string _newVersion;
    /// <summary>
    /// Sizes are in megabytes with two truncated decimals, as produced by GetMbSize.
    /// </summary>
    private float _fileSize;
    private float _downloadedSize;
    private bool _downloading;
    /// <summary>
    /// Holds the last Java installer object; the using blocks dispose it right after the install
    /// call.
    /// </summary>
    private AndroidJavaObject jo;
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.客户端文件最新版本, On渠道版客户端_提示更新);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.客户端文件最新版本, On渠道版客户端_提示更新);
    }

    /// <summary>
    /// _url and _appId feed UpdateApp, while Url is the bound copy of the same address shown by the
    /// panel.
    /// </summary>
    private void On渠道版客户端_提示更新(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out string 更新内容);
        GameUtils.TryReadDic(response.Parameters, 2, out string 更新网址);
        GameUtils.TryReadDic(response.Parameters, 3, out string 客户端Id);
        _url = 更新网址;
        _appId = 客户端Id;
        Content = 更新内容;
        Url = 更新网址;
        GraphNodeLoader.LoadNode("其他", "客户端更新");
    }
    public Platform CurrentPlatform { get => _currentPlatform; set => SetProperty(ref _currentPlatform, value); }
    public string OldVersion { get => _oldVersion; set => SetProperty(ref _oldVersion, value); }

    public string NewVersion { get => _newVersion; set => SetProperty(ref _newVersion, value); }

    public float FileSize { get => _fileSize; set => SetProperty(ref _fileSize, value); }

    public float DownloadedSize { get => _downloadedSize; set => SetProperty(ref _downloadedSize, value); }

    public bool Downloading { get => _downloading; set => SetProperty(ref _downloading, value); }

    /// <summary>
    /// UpdateApp's task is not awaited, so this returns before the TapCommon call completes.
    /// </summary>
    public void 更新版本()
    {
        UpdateApp();
    }

    private async Task UpdateApp()
    {
        await TapCommon.UpdateGameAndFailToWebInTapTap(_appId, _url);
    }

    /// <summary>
    /// Stops every coroutine on this component, including a pending size lookup and progress loop.
    /// It aborts any earlier request and clears Downloading so the guard in DownloadAsync lets the
    /// new download start.
    /// </summary>
    public void 下载安卓版()
    {
        StopAllCoroutines();
        _webRequest?.Abort();
        Downloading = false;
        string url = GetAndroidDownloadUrl();
        Debug.LogFormat("更新安卓版 url : " + url);
        // The package goes to persistent data; File.WriteAllBytes replaces any earlier android.apk
        // there.
        string dataPath = Path.Combine(Application.persistentDataPath, "android.apk");
        StartCoroutine(DownloadAsync(url, dataPath));

    }

    public void 升级正式版()
    {

    }

    string GetAndroidDownloadUrl()
    {
        return "https://download.example/android.apk";
    }

    public void 下载苹果版()
    {
        Debug.LogFormat("open url : " + GameManager.Settings.IOSDownloadUrl);
        Application.OpenURL(GameManager.Settings.IOSDownloadUrl);
    }

    /// <summary>
    /// Copies android.apk from streaming assets to persistent data and passes it to the Java
    /// installer. It polls the request in a loop on the calling thread instead of yielding.
    /// </summary>
    private void Test1()
    {
        string personalDataPath = Path.Combine(Application.persistentDataPath, "android.apk");
        var uwr = UnityWebRequest.Get(Path.Combine(Application.streamingAssetsPath, "android.apk"));
        // 发送请求
        uwr.SendWebRequest();

        while (!uwr.isDone)
        {
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.LogFormat("网络错误1");
                break;
            }
        }

        // 处理返回信息
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.LogFormat("网络错误2");
        }
        else
        {
            Debug.LogFormat("成功啦");
            //写入本地路径
            File.WriteAllBytes(personalDataPath, uwr.downloadHandler.data);
        }

        if (File.Exists(personalDataPath))
        {
            Debug.LogFormat("找到啦");
        }
        else
        {
            Debug.LogFormat("不好意思没有找到");
        }

        Debug.LogFormat("开始安装");
        using (AndroidJavaObject activityObj =
                    jo = new AndroidJavaObject("com.dalravan.game.pay.ApkActivity"))
        {
            //调用java中的Install方法
            jo.Call("Install", personalDataPath);
        }
    }

    /// <summary>
    /// Sends a HEAD request and reports Content-Length through the callback, or -1 on a network or
    /// HTTP error. A missing header gives 0, since Convert.ToInt64 maps a null string to 0.
    /// </summary>
    IEnumerator GetFileSize(string url, Action<long> result)
    {
        UnityWebRequest uwr = UnityWebRequest.Head(url);
        yield return uwr.SendWebRequest();

        string lengthString = uwr.GetResponseHeader("Content-Length");

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log("Error While Getting Length: " + uwr.error);
            if (result != null)
                result(-1);
        }
        else
        {
            if (result != null)
                // Convert Content-Length to long and then use it            
                result(Convert.ToInt64(lengthString));
        }
    }
    /// <summary>
    /// The active download, shared with UpdateProgress for polling and with 下载安卓版 for aborting.
    /// </summary>
    UnityWebRequest _webRequest;
    /// <summary>
    /// Returns at once if a download is running. Otherwise the progress coroutine is started before
    /// the request is sent, so it can poll _webRequest while this coroutine waits.
    /// </summary>
    private IEnumerator DownloadAsync(string url, string targetFile)
    {
        if (Downloading) { yield break; }
        Downloading = true;
        UnityWebRequest www = UnityWebRequest.Get(url);
        _webRequest = www;
        StartCoroutine(UpdateProgress());
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogFormat("网络错误，下载失败");
        }
        else
        {
            Debug.LogFormat("下载完成 {0}", targetFile);
            // On success the whole response body is held in memory, written to targetFile and then
            // handed to the Java Install method.
            File.WriteAllBytes(targetFile, _webRequest.downloadHandler.data);

            //开始安装
            using (AndroidJavaObject activityObj =
                     jo =
                    new AndroidJavaObject("com.dalravan.game.pay.ApkActivity"))
            {
                //调用java中的Install方法
                jo.Call("Install", targetFile);
            }
        }
        yield break;
    }

    /// <summary>
    /// Every 0.1 seconds this copies the downloaded byte count into DownloadedSize. When the
    /// request finishes or reports an error it clears Downloading, which DownloadAsync never does
    /// itself.
    /// </summary>
    IEnumerator UpdateProgress()
    {
        if (_webRequest == null) { yield break; }
        while (!_webRequest.isDone)
        {
            yield return new WaitForSeconds(0.1f);
            DownloadedSize = GetMbSize((long)_webRequest.downloadedBytes);
            if (_webRequest.isNetworkError || _webRequest.isHttpError)
            {
                Debug.LogFormat("网络错误，下载失败");
                break;
            }
        }
        Downloading = false;
    }

    public void Show()
    {
        View.Show(true);
    }

    protected override void OnStart()
    {
        CurrentPlatform = Platform.安卓;
    }

    protected override void OnShowStart()
    {
        OldVersion = GameManager.Instance.LocalSettings.ToVersionString();
        NewVersion = GameManager.Settings.ToVersionString();
        FileSize = 0;
        // FileSize is reset before the HEAD result arrives; an error result of -1 becomes 0
        // through GetMbSize.
        StartCoroutine(GetFileSize(GetAndroidDownloadUrl(), result =>
        {
            FileSize = GetMbSize(result);
        }));
    }

    /// <summary>
    /// Integer division first drops the last four digits, then dividing by 100 gives megabytes of
    /// 1,000,000 bytes. For example 12,345,678 becomes 1234 and then 12.34, and anything under
    /// 10,000 bytes gives 0.
    /// </summary>
    float GetMbSize(long v)
    {
        v = v / 10000;
        return v / 100f;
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
}
