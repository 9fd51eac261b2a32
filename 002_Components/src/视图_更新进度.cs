/*
 * Runs the startup patch flow for an Addressables-based game. Each show resets the error and
 * progress state, installs a global Addressables exception handler and starts the checkUpdate
 * coroutine. That coroutine initializes Addressables, updates catalogs and loads GameSettings. It
 * then measures the download size of each configured label, downloads the labels that need it,
 * unpacks a password-protected zip of config tables into the meta loader, preloads the avatar
 * sprite set and opens the home scene. HasError is the shared abort flag: the exception handler
 * sets it and the coroutine checks it after each awaited step. While a label is downloading,
 * Update turns the download handle's byte count into the bound progress properties every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Hope.Common;
using Hope.Common.Meta;
using ICSharpCode.SharpZipLib.Zip;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using Meta = Hope.Common.Meta.MetaFactory;

/// <summary>
/// Bindable view model; each property setter goes through SetProperty so bound UI sees the change.
/// </summary>
public class 视图_更新进度 : BaseViewModel<视图_更新进度>
{
    /// <summary>
    /// One Addressables label whose deduplicated resource locations still need downloading;
    /// checkUpdate fills Label and Assets.
    /// </summary>
    public class DownloadItem
    {
        public String Label;
        public Int64 DownloadedSize;
        public Single Percent;
        public IList<IResourceLocation> Assets;
    }

    public LocalGameSettings LocalGameSettings;

    private float _progress;

    public float Progress
    {
        get => _progress;
        set { SetProperty(ref _progress, value); }
    }

    private String _progressText;

    public String ProgressText
    {
        get => _progressText;
        set { SetProperty(ref _progressText, value); }
    }

    private Int64 _totalDownloadSize;

    public Int64 TotalDownloadSize
    {
        get => _totalDownloadSize;
        set { SetProperty(ref _totalDownloadSize, value); }
    }

    private Int64 _totalDownloadedSize;

    public Int64 TotalDownloadedSize
    {
        get { return _totalDownloadedSize; }
        set { SetProperty(ref _totalDownloadedSize, value); }
    }

    /// <summary>
    /// Remaining download in megabytes, truncated to two decimals by Update.
    /// </summary>
    private Single _remainSize;

    public Single RemainSize
    {
        get { return _remainSize; }
        set { SetProperty(ref _remainSize, value); }
    }

    private bool _isUpdating;

    public Boolean IsUpdating
    {
        get { return _isUpdating; }
        set { SetProperty(ref _isUpdating, value); }
    }

    private Int32 _totalPackageCount;

    public Int32 TotalPackageCount
    {
        get { return _totalPackageCount; }
        set { SetProperty(ref _totalPackageCount, value); }
    }

    private Int32 _finishedPackageCount;

    public Int32 FinishedPackageCount
    {
        get { return _finishedPackageCount; }
        set { SetProperty(ref _finishedPackageCount, value); }
    }

    private Boolean _hasError;

    public Boolean HasError
    {
        get { return _hasError; }
        set { SetProperty(ref _hasError, value); }
    }

    // Global exception handler which will not log invalid key exceptions.
    private void CustomExceptionHandler(AsyncOperationHandle handle, Exception exception)
    {
        // Set before the type check, so even an unlogged InvalidKeyException still stops the
        // coroutine at its next HasError check.
        HasError = true;
        // An exact type comparison, so subclasses of InvalidKeyException are still logged.
        if (exception.GetType() == typeof(InvalidKeyException))
            return;
        // It's always useful to log other types of exceptions
        Addressables.LogException(handle, exception);
    }

    void PushMessage(String message, params object[] arg)
    {
        String s = String.Format(message, arg);
    }

    public static Int32 A;

    /// <summary>
    /// Disconnects before reloading build-index 0, so the restarted flow starts without an open
    /// connection.
    /// </summary>
    public void RestartGame()
    {
        NetworkFactory.Instance.Disconnect();
        SceneManager.LoadSceneAsync(0);
    }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        LoadingViewModel.Instance.HasError = false;
        HasError = false;
        PatchReady = false;
        LoadingViewModel.ShowMessage("正在检查更新");
        Progress = 0;
        IsUpdating = false;
        StartCoroutine(checkUpdate());
        // ResourceManager.ExceptionHandler is static, so this handler applies to every
        // Addressables operation from here on, not just this view's.
        ResourceManager.ExceptionHandler = CustomExceptionHandler;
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

    private AsyncOperationHandle _downloadHandle;

    private List<DownloadItem> DownloadItems;
    private DownloadItem CurrentDownloadItem;

    static AsyncOperationHandle<SpriteSet> avatarHandler;

    /// <summary>
    /// Static, so other code can read it; reset on every show and set true only after the avatar
    /// preload succeeds.
    /// </summary>
    public static Boolean PatchReady;

    IEnumerator checkUpdate()
    {
        PushMessage("成功建立连接");
        var initHandle = Addressables.InitializeAsync();
        yield return initHandle;
        if (HasError)
        {
            PushMessage("初始化失败");
            yield break;
        }

        PushMessage("初始化成功");
        // autoRelease is false, so this handle must be released by hand, which happens once the
        // HasError check below passes.
        var catalogUpdateHandler = Addressables.CheckForCatalogUpdates(false);
        yield return catalogUpdateHandler;
        if (catalogUpdateHandler.Status == AsyncOperationStatus.Succeeded)
        {
            var catalogs = catalogUpdateHandler.Result;
            if (catalogs != null && catalogs.Count > 0)
            {
                var updatingHandler = Addressables.UpdateCatalogs(catalogs, false);
                yield return updatingHandler;
            }
        }

        // A failed catalog check only skips the update step; errors reach this point solely
        // through HasError set by the exception handler.
        if (HasError)
        {
            PushMessage("检查更新失败");
            yield break;
        }

        Addressables.Release(catalogUpdateHandler);

        // Yielding the nested IEnumerator runs LoadGameSetting to completion first, because
        // everything below reads GameManager.Settings.
        yield return LoadGameSetting();
        if (HasError)
        {
            PushMessage("加载config失败");
            yield break;
        }

        PushMessage("加载配置文件成功,共包含{0}个更新包", GameManager.Settings.AddressableLabels.Count);
        DownloadItems = new List<DownloadItem>();
        var totalLocations = new List<IResourceLocation>();
        foreach (String label in GameManager.Settings.AddressableLabels)
        {
            // Intersection over a single key returns just the locations carrying that label.
            var locationsHandler = Addressables.LoadResourceLocationsAsync(new List<String>() { label }, Addressables.MergeMode.Intersection);
            yield return locationsHandler;
            List<IResourceLocation> assets = new List<IResourceLocation>();
            foreach (IResourceLocation location in locationsHandler.Result)
            {
                // Deduplicates within one label only, so the same primary key can be added to
                // GameManager.AddressKeyList once per label that contains it.
                if (!assets.Contains(location))
                {
                    GameManager.AddressKeyList.Add(location.PrimaryKey);
                    assets.Add(location);
                }
            }

            if (HasError)
            {
                PushMessage("获取资源列表失败:{0}", label);
                yield break;
            }

            var sizeHandle = Addressables.GetDownloadSizeAsync(assets);
            yield return sizeHandle;
            Int64 size = sizeHandle.Result;
            Addressables.Release(sizeHandle);
            PushMessage("总计需要下载量为:{0}", size);

            if (HasError)
            {
                PushMessage("计算资源下载量出错:{0}", label);
                yield break;
            }

            // Labels that are already cached (size 0) are not queued and their locations do not
            // count toward the total.
            if (size > 0)
            {
                DownloadItems.Add(new DownloadItem() { Label = label, Assets = assets });
                totalLocations.AddRange(assets);
                PushMessage("{0}包含{1}个资源,下载量={2}", label, assets.Count, size);
            }
            else
                PushMessage("{0}包含{1}个资源,不需要更新", label, assets.Count);

            Addressables.Release(locationsHandler);
        }

        if (DownloadItems.Count > 0)
        {
            LoadingViewModel.ShowMessage("正在下载更新");
            IsUpdating = true;
            TotalPackageCount = DownloadItems.Count;
            FinishedPackageCount = 0;
        }

        // The total over all queued labels' locations is the denominator for Progress in Update.
        var totalSizeHandle = Addressables.GetDownloadSizeAsync(totalLocations);
        yield return totalSizeHandle;
        TotalDownloadSize = totalSizeHandle.Result;

      
        RemainSize = TotalDownloadedSize;

        Addressables.Release(totalSizeHandle);
        PushMessage("总计需要下载量为:{0}", TotalDownloadSize);
        foreach (DownloadItem item in DownloadItems)
        {
            IsUpdating = true;
            CurrentDownloadItem = item;
            PushMessage("开始下载:{0}", item.Label);
            // Resets the per-handle baseline so Update's first delta for the new handle starts
            // from zero. For example, if the previous handle ended at 500 bytes and the new one
            // reports 120, the delta is 120, not -380.
            lastLabelDownloadSize = 0;
            _downloadHandle = Addressables.DownloadDependenciesAsync(item.Assets, false);
            yield return _downloadHandle;
            // A failed label is only reported. The loop goes on, and FinishedPackageCount still
            // counts it.
            if (HasError)
                PushMessage("下载出错:{0}", item.Label);

            FinishedPackageCount++;
            PushMessage("成功下载:{0},{1}/{2}", item.Label, _downloadHandle.GetDownloadStatus().DownloadedBytes, _downloadHandle.GetDownloadStatus().TotalBytes);
            // Cleared before the release, so Update stops polling this handle.
            CurrentDownloadItem = null;
            Addressables.Release(_downloadHandle);
        }

        CurrentDownloadItem = null;
        IsUpdating = false;
        LoadingViewModel.ShowMessage("加载游戏配置");
        var excelHandler = Addressables.LoadAssetAsync<TextAsset>(GameManager.Settings.ExcelZipName);
        yield return excelHandler;
        
        // The whole zip is read into memory; entries are decrypted with GameManager.ConfigKey.
        ZipInputStream zipStream = new ZipInputStream(new MemoryStream(excelHandler.Result.bytes));
        zipStream.Password = GameManager.ConfigKey;
        ZipEntry entry = null;
        while ((entry = zipStream.GetNextEntry()) != null)
        {
            // Ordinal, case-sensitive match: any entry whose name contains "meta" anywhere is
            // skipped.
            if (entry.Name.IndexOf("meta", StringComparison.Ordinal) == -1)
            {
                // The key is the entry name without ".bytes", e.g. "Item.bytes" becomes "Item". It
                // must match an ExcelList entry to be loaded.
                var element = entry.Name.Replace(".bytes", "");
                var memoryStream = new MemoryStream();
                byte[] buffer = new byte[2048];
                // Copies the current entry in 2048-byte chunks until Read returns 0 at the entry's
                // end.
                while (true)
                {
                    int size = zipStream.Read(buffer, 0, buffer.Length);
                    if (size > 0)
                    {
                        memoryStream.Write(buffer, 0, size);
                    }
                    else
                    {
                        break;
                    }
                }

                // Dictionary.Add throws ArgumentException if a key already exists, e.g. two
                // entries that map to the same name.
                excelDic.Add(element, memoryStream);
            }
        }

       
        // Tables load in ExcelList order; listed names with no zip entry are skipped silently.
        foreach (string item in GameManager.Settings.ExcelList)
        {
            MemoryStream mem;
            if (excelDic.TryGetValue(item, out mem))
            {
                Meta.LoadStream(item,mem,Debug.Log);
            }
        }
       
        Addressables.Release(excelHandler);

        
        // avatarHandler is static and so outlives this view; the previous load is released before
        // a new one starts.
        if (avatarHandler.IsValid())
            Addressables.Release(avatarHandler);

        avatarHandler = Addressables.LoadAssetAsync<SpriteSet>("avatar");
        yield return avatarHandler;
        IconConverter.SetSpriteSet(avatarHandler.Result);

        if (_hasError)
        {
            PushMessage("预加载图片资源失败");
            yield break;
        }

        LoadingViewModel.ShowMessage("更新完毕,游戏马上开始,请稍后");

        Debug.LogFormat("共预加载了{0}个图片", IconConverter.SpriteSet.spriteList.Count);

        Debug.LogFormat("更新完毕,准备加载 " + GameManager.Settings.HomeSceneName);
        PatchReady = true;
        // Leaves the completion message on screen for one second before the scene switch.
        yield return new WaitForSeconds(1f);

        // Single mode unloads the current scenes; the final true activates the home scene as soon
        // as it loads.
        Addressables.LoadSceneAsync(GameManager.Settings.HomeSceneName, LoadSceneMode.Single, true);
    }

    private Dictionary<String, MemoryStream> excelDic = new Dictionary<string, MemoryStream>();

    /// <summary>
    /// Bytes of the current handle already added to TotalDownloadedSize; Update adds only the
    /// growth since the last frame.
    /// </summary>
    private Int64 lastLabelDownloadSize;

    void Update()
    {
        if (CurrentDownloadItem != null)
        {
            var labelDownloadSize = _downloadHandle.GetDownloadStatus().DownloadedBytes;
            // Accumulating deltas lets TotalDownloadedSize span several handles, although each
            // handle reports only its own bytes.
            TotalDownloadedSize += labelDownloadSize - lastLabelDownloadSize;
            lastLabelDownloadSize = labelDownloadSize;
            Progress = (Single)TotalDownloadedSize / TotalDownloadSize;
            ProgressText = TotalDownloadedSize + "/" + TotalDownloadSize + "(" + (Int32)(Progress * 100) + "%)";
            // Example: with 1,500,000 bytes left, 1,500,000/1024/1024 ≈ 1.4305, times 100 is
            // 143.05, cast to 143, divided by 100 gives 1.43. Exactly 5,242,880 bytes left gives
            // 5.
            RemainSize = (Int32)(((TotalDownloadSize - TotalDownloadedSize) / 1024f / 1024f) * 100) / 100f;

            if (_downloadHandle.PercentComplete >= 100)
            {
                Addressables.Release(_downloadHandle);
                CurrentDownloadItem = null;
            }
        }
    }

    static AsyncOperationHandle<GameSettings> settingHandler;
    static AsyncOperationHandle<LocalGameSettings> localSettingHandler;

    IEnumerator LoadGameSetting()
    {
        // settingHandler is static; a previous load is released before the asset is loaded again.
        if (settingHandler.IsValid())
        {
            Addressables.Release(settingHandler);
        }

        settingHandler = Addressables.LoadAssetAsync<GameSettings>("GameSettings");
        yield return settingHandler;

        GameManager.Settings = settingHandler.Result;
    }
}
