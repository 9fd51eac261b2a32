/*
 * Loads GameSettings through Addressables when the component starts. It then unpacks a
 * password-protected zip of table files into in-memory streams and passes the ones named in the
 * settings to MetaFactory. After that it sets SceneReady and, if already connected, tells the
 * server the level is ready; otherwise NetworkFactory3 sends that signal when its auth response
 * arrives. Between battle start and end, time scale is set to 2.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bright;
using Common;
using Doozy.Engine;
using ExcelDataReader;
using ExcelDataReader.Log;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public class GameManager3 : MonoBehaviour
{
    /// <summary>
    /// Null until the first load in LoadAllAsync completes, so code reading it earlier sees null.
    /// </summary>
    public static GameSettings Settings;
    /// <summary>
    /// Set only after every listed table is loaded. NetworkFactory3 checks it on auth, so the ready
    /// event goes out whichever of loading and authenticating finishes last.
    /// </summary>
    public static bool SceneReady;
    void Start()
    {
        StartCoroutine(LoadAllAsync());
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled manager leaves time scale alone.
        Message.AddListener<BattleStartMessage>(OnBattleStartMessage);
        Message.AddListener<BattleEndMessage>(OnBattleEndMessage);
    }

    private void OnDisable()
    {
        Message.RemoveListener<BattleStartMessage>(OnBattleStartMessage);
        Message.RemoveListener<BattleEndMessage>(OnBattleEndMessage);
    }

    private void OnBattleEndMessage(BattleEndMessage obj)
    {
        Time.timeScale = 1;
    }

    private void OnBattleStartMessage(BattleStartMessage obj)
    {
        Time.timeScale = 2;
    }

    public void 模拟战斗()
    {
        // Same request that 重开_战斗界面 sends after a battle when auto battle is on.
        NetworkFactory.SendOperationEvent(OperationEventCode.CreateRoom, (short)100);
    }

    public static string ConfigKey = "111111";

    private System.Collections.IEnumerator LoadAllAsync()
    {
        var settingHandler = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameSettings>("GameSettings");
        yield return settingHandler;

        Settings = settingHandler.Result;

        var excelHandler = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<TextAsset>(Settings.ExcelZipName);
        yield return excelHandler;

        var zipStream = new ZipInputStream(new MemoryStream(excelHandler.Result.bytes));
        // The entries cannot be read without this password.
        zipStream.Password = ConfigKey; // zip压缩密码 


        //遍历压缩包里的文件 
        ZipEntry fileEntry;
        while ((fileEntry = zipStream.GetNextEntry()) is not null)
        {
            // Skips any entry whose name contains "meta" anywhere; the ordinal match is
            // case-sensitive.
            if (fileEntry.Name.IndexOf("meta", StringComparison.Ordinal) == -1)
            {
                // For example, "Hero.bytes" becomes the key "Hero", which must match a name in
                // Settings.ExcelList. Any folder prefix stays part of the key.
                var fileName = fileEntry.Name.Replace(".bytes", "");
                var fileStream = new MemoryStream();
                // Copies the current entry in 2048-byte chunks until Read returns 0, which marks
                // the end of that entry.
                var buffer = new byte[2048];
                while (true)
                {
                    var size = zipStream.Read(buffer, 0, buffer.Length);
                    if (size <= 0)
                    {
                        break;
                    }

                    fileStream.Write(buffer, 0, size);
                }

                // Add throws if two entries produce the same key.
                excelDic.Add(fileName, fileStream);
            }
        }

        // Only names in ExcelList are loaded, in list order. Extracted files not on the list are
        // ignored, and listed names missing from the zip are skipped without error.
        foreach (var item in Settings.ExcelList)
        {
            if (excelDic.TryGetValue(item, out var excelStream))
            {
                MetaFactory.LoadStream(item, excelStream, null);
            }
        }

        // The zip asset can be released here because the streams already hold copies of the bytes.
        UnityEngine.AddressableAssets.Addressables.Release(excelHandler);
        SceneReady = true;
        // If not connected yet, OnAuthResponse in NetworkFactory3 sends the ready signal later.
        if (NetworkFactory.StatusCode==ExitGames.Client.Photon.StatusCode.Connect)
        {
            Debug.LogFormat("发送 场景就绪2");
            GameEventMessage.SendEvent("战斗结束");
            NetworkFactory.SendOperationEvent(OperationEventCode.LevelIsReady);
        }
    }
    private Dictionary<string, MemoryStream> excelDic = new();
}
