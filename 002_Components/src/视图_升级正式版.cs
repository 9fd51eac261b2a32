/*
 * Shows an upgrade screen with the local and remote version strings and the size of the Android
 * package, and can download and install that package. OnShowStart gets the size with a HEAD
 * request. The Android download writes the response body to android.apk in the persistent data
 * path, then calls an Android Java install activity with that path. The iOS option only opens the
 * configured download URL. Downloading, DownloadedSize and the shared _webRequest tie
 * DownloadAsync to its UpdateProgress coroutine.
 */
using System.Collections;
using Peppermint.DataBinding;
using MongoDB.Bson;
using UnityEngine;
using UnityEngine.Networking;

public class 视图_升级正式版 : BaseViewModel<视图_升级正式版>
{
    public enum Platform : byte
    {
        安卓,
        苹果
    }

    private Platform _currentPlatform;

    public Platform CurrentPlatform
    {
        get { return _currentPlatform; }
        set
        {
            SetProperty(ref _currentPlatform, value);
        }
    }

    private string _oldVersion;

    public string OldVersion
    {
        get { return _oldVersion; }
        set
        {
            SetProperty(ref _oldVersion, value);
        }
    }

    private string _newVersion;

    public string NewVersion
    {
        get { return _newVersion; }
        set
        {
            SetProperty(ref _newVersion, value);
        }
    }

    private float _fileSize;

    public float FileSize
    {
        get { return _fileSize; }
        set
        {
            SetProperty(ref _fileSize, value);
        }
    }

    private float _downloadedSize;

    public float DownloadedSize
    {
        get { return _downloadedSize; }
        set
        {
            SetProperty(ref _downloadedSize, value);
        }
    }

    private bool _downloading;

    public bool Downloading
    {
        get { return _downloading; }
        set
        {
            SetProperty(ref _downloading, value);
        }
    }

    public void 下载安卓版()
    {
        var url = GetAndroidDownloadUrl();
        Debug.LogFormat("更新安卓版 url : " + url);
        // Both Android download methods use the same fixed file name, so a new download replaces
        // the old file.
        var path = System.IO.Path.Combine(Application.persistentDataPath, "android.apk");
        StartCoroutine(DownloadAsync(url, path));
    }

    public void 升级正式版()
    {
        var url = GameManager.Settings.安卓正式版;
        Debug.LogFormat("升级正式版 url : " + url);
        var path = System.IO.Path.Combine(Application.persistentDataPath, "android.apk");
        StartCoroutine(DownloadAsync(url, path));
    }
    
    string GetAndroidDownloadUrl()
    {
        return "";
    }

    public void 下载苹果版()
    {
        Debug.LogFormat("open url : " + GameManager.Settings.IOSDownloadUrl);
        Application.OpenURL(GameManager.Settings.IOSDownloadUrl);
    }

    private AndroidJavaObject jo;

    void Test1()
    {
        var path = System.IO.Path.Combine(Application.persistentDataPath, "android.apk");

        var webRequest = UnityWebRequest.Get(System.IO.Path.Combine(Application.streamingAssetsPath, "android.apk"));
        webRequest.SendWebRequest();
        while (!webRequest.isDone)
        {
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.LogFormat("网络错误1");
                break;
            }
        }

        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            	Debug.LogFormat("网络错误2");
        }
        else
        {
        
            Debug.LogFormat("成功啦");
            System.IO.File.WriteAllBytes(path, webRequest.downloadHandler.data);	
        }

        if (System.IO.File.Exists(path))
        {
            Debug.LogFormat("找到啦");
        }
        else
        {
            Debug.LogFormat("不好意思没有找到");
        }

        Debug.LogFormat("开始安装");
        using (AndroidJavaObject jo = this.jo = new AndroidJavaObject("com.sanguo110.game.apkinstall.ApkInstallActivity"))
        {
            jo.Call("Install", path);
        }
    }

    // 获取远程文件大小
    private IEnumerator GetFileSize(string url, System.Action<long> result)
    {
        // A HEAD request fetches only the headers, so the size comes from Content-Length without
        // downloading the body.
        UnityWebRequest uwr = UnityWebRequest.Head(url);
        yield return uwr.SendWebRequest();
        string sizeString = uwr.GetResponseHeader("Content-Length");
        // On failure the callback receives -1, which GetMbSize turns into 0.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log("Error While Getting Length: " + uwr.error);
            result?.Invoke(-1);
        }
        else
        {
            if (result != null)
            {
                result(System.Convert.ToInt64(sizeString));
            }
        }
    }

    // 异步下载协程
    private IEnumerator DownloadAsync(string url, string targetFile)
    {
        // Only one download runs at a time: a call made while Downloading is true returns without
        // doing anything.
        if (Downloading)
        {
            yield break;
        }

        Downloading = true;
        
        // The request is stored in a field so that UpdateProgress, started just before sending,
        // can poll it. Downloading is cleared by UpdateProgress, not here.
        _webRequest = UnityWebRequest.Get(url);
        StartCoroutine(UpdateProgress());
        yield return _webRequest.SendWebRequest();
        if (_webRequest.isNetworkError || _webRequest.isHttpError)
        {
            Debug.LogFormat("网络错误，下载失败");
        }
        else
        {
            Debug.LogFormat("下载完成 {0}", targetFile);
            // The whole body is held in the download handler's buffer and written to disk in one
            // call, before the install activity is invoked.
            System.IO.File.WriteAllBytes(targetFile, _webRequest.downloadHandler.data);	
            using (AndroidJavaObject jo = this.jo = new AndroidJavaObject("com.sanguo110.game.apkinstall.ApkInstallActivity"))
            {
                jo.Call("Install", targetFile);
            }
        }
    }

    UnityWebRequest _webRequest;

    // 获取进度协程
    private IEnumerator UpdateProgress()
    {
        // Exits at once if no request has been created yet.
        if (_webRequest == null)
        {
            yield break;
        }

        // Polls every 0.1 s, so DownloadedSize can trail the real byte count by up to that long.
        // The loop also stops early on a network or HTTP error.
        while (!_webRequest.isDone)
        {
            yield return new WaitForSeconds(.1f);
            DownloadedSize = GetMbSize((long)_webRequest.downloadedBytes);
            if (_webRequest.isNetworkError || _webRequest.isHttpError)
            {
                Debug.LogFormat("网络错误，下载失败");
                break;
            }
        }

        // Downloading is cleared once the request finishes or fails, which allows DownloadAsync to
        // run again.
        Downloading = false;
    }

    public void Show()
    {
        View.Show();
    }

    protected override void OnStart()
    {
        // Defaults the selected platform to 安卓 when the component starts.
        CurrentPlatform = Platform.安卓;
    }

    protected override void OnShowStart()
    {
        // The version strings come from the local settings and the server settings. FileSize is
        // zeroed until the HEAD request answers.
        OldVersion = GameManager.Instance.LocalSettings.ToVersionString();
        NewVersion = GameManager.Settings.ToVersionString();
        FileSize = 0;
        StartCoroutine(GetFileSize(GameManager.Settings.安卓正式版, result =>
        {
            FileSize = GetMbSize(result);
        }));
    }

    /// <summary>
    /// Converts bytes to megabytes of 1,000,000 bytes, with two decimals truncated rather than
    /// rounded. For example, 12,345,678 becomes 1234 after the integer division and then 12.34; -1
    /// becomes 0.
    /// </summary>
    float GetMbSize(long v)
    {
        v /= 10000;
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
