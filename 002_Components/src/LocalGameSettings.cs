/*
 * Asset holding version numbers and release options, created from the ScriptableObjects menu.
 * ToVersionString joins the three numbers with dots, so 1, 4 and 12 give "1.4.12". IsNewVersion is
 * true for the 微信 channel type or for the one publish type it checks, and false otherwise.
 */
using Hope.Common.Code;
using UnityEngine;

[CreateAssetMenu(fileName = "data", menuName = "ScriptableObjects/LocalGameSettings", order = 1)]
public class LocalGameSettings : ScriptableObject
{
    public int AppVersion;
    public int ClientVersion;
    public int AssetVersion;
    public PublishType PublishType;
    public ChannelType ChannelType;
    public bool EnableWechat;
    public bool EnableShop;

    public string ToVersionString()
    {
        return AppVersion + "." + ClientVersion + "." + AssetVersion;
    }

    public bool IsNewVersion()
    {
        if (ChannelType == ChannelType.微信 ||
            PublishType == PublishType.TapDB)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
