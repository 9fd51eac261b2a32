/*
 * Holds project-wide settings as a ScriptableObject asset created from the editor menu: version
 * numbers, download and API addresses, scene names, Addressable label names, per-channel build
 * entries and five quality colors. GameManager.Settings reads scene names from it.
 */
using System.Collections.Generic;
using Code;
using Hope.Common.Code;
using UnityEngine;

[CreateAssetMenu(fileName = "data", menuName = "ScriptableObjects/GameSettings", order = 1)]
public class GameSettings : ScriptableObject
{
    public int AppVersion;

    public int ClientVersion;

    public int AssetVersion;

    public string 安卓免费版1;

    public string 安卓免费版2;

    public string 安卓正式版;

    public string AndroidDownloadUrl;

    public string IOSDownloadUrl;

    public string ApiServer;

    public string DebugApiServer;

    public string Server1;

    public string 教程地址;

    public string HomeSceneName;

    public string LevelSceneName;

    public string CreateCharacterSceneName;

    public string ExcelZipName;

    /// <summary>
    /// Marked Serializable so that Unity can store and edit the entries of 客户端列表 in the inspector.
    /// </summary>
    [System.Serializable]
    public class PublishBuildConfig
    {
        public string ConfigName;

        public string AppName;

        public ChannelType ChannelType;

        public PublishType PublishType;

        public string PackageName;

        public bool EnableWechat;

        public bool EnableShop;

        public string SceneName;

        public bool Enable;
    }

    public List<PublishBuildConfig> 客户端列表;

    public List<string> ExcelList;

    public List<string> AddressableLabels;

    public string Level0_UI_Label;

    public string Level1_UI_Label;

    public string Level2_UI_Label;

    public string Level3_UI_Label;

    public string Level3_Shrink_UI_Label;

    public string Level0_Graph_Label;

    public string Level1_Graph_Label;

    public string Level2_Graph_Label;

    /// <summary>
    /// Joins the three numbers with dots, for example 1, 2 and 3 give "1.2.3".
    /// </summary>
    public string ToVersionString()
    {
        return this.AppVersion + "." + this.ClientVersion + "." + this.AssetVersion;
    }

    public Color 品质1;

    public Color 品质2;

    public Color 品质3;

    public Color 品质4;

    public Color 品质5;
}
