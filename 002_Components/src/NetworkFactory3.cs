/*
 * Connects to ServerUrl at start and retries every second while disconnected. When the status
 * turns to Connect, it sends an Auth operation with versions, channel, publish type, OS and device
 * id. When the Auth response arrives and GameManager3 has finished loading, it raises the "战斗结束"
 * UI event and tells the server the level is ready.
 */
using System;
using System.Collections;
using DG.Tweening;
using Doozy.Engine;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Protocol;
using UnityEngine;
using Object = UnityEngine.Object;

public class NetworkFactory3 : NetworkFactory
{
    public LocalGameSettings LocalSettings;
    public string ServerUrl;

    protected override void Start()
    {
        base.Start();
        // Polls for the lifetime of the component; the coroutine stops only if the component is
        // disabled or destroyed.
        StartCoroutine(CheckConnectStatus());
        NetworkFactory.Instance.Connect(ServerUrl);
        AddResponseListener(OperationCode.Auth, OnAuthResponse);
    }

    private void OnAuthResponse(OperationResponse response)
    {
        Debug.LogFormat("成功了");
        if (GameManager3.SceneReady)
        {
            Debug.LogFormat("发送 场景就绪1");
            GameEventMessage.SendEvent("战斗结束");
            NetworkFactory.SendOperationEvent(OperationEventCode.LevelIsReady);
        }
    }

    IEnumerator CheckConnectStatus()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            // Only a Disconnect status triggers a retry; other non-connected states just wait for
            // the next tick.
            if (NetworkFactory.StatusCode == StatusCode.Disconnect)
            {
                Debug.LogFormat("try to connect to :" + this.ServerUrl);
                NetworkFactory.Instance.Connect(ServerUrl);
            }
        }
    }

    public new void Connect(string url)
    {
        Debug.LogFormat("network status is {0}", NetworkFactory.StatusCode);
        // Does nothing when already connected. Connects to the ServerUrl field; the url parameter
        // is not read.
        if (NetworkFactory.StatusCode != StatusCode.Connect)
        {
            if (GameManager.IsInLevel)
            {
                GameEventMessage.SendEvent("reconnect");
            }
            this.isConnecting = true;
            peer.Connect(this.ServerUrl, "MmoDemo");
        }
    }

    private void OnConnect()
    {
        //登录信息
        SendOperation(OperationCode.Auth, LocalSettings.AppVersion, LocalSettings.ClientVersion,
            LocalSettings.AssetVersion, (byte) LocalSettings.ChannelType,
            (byte) LocalSettings.PublishType, (byte) GetOsType(), SystemInfo.deviceUniqueIdentifier);
    }
    /// <summary>
    /// Returns Android on every platform, so Auth always reports Android.
    /// </summary>
    public static OsType GetOsType()
    {
        return OsType.Android;
    }

    public override void OnStatusChanged(StatusCode statusCode)
    {
        Debug.LogFormat("NetworkFactory OnStatusChanged to {0}", statusCode);
        // Updates the shared static read by GameManager3 and CheckConnectStatus; only a Connect
        // status triggers the Auth send.
        NetworkFactory.StatusCode = statusCode;
        if (statusCode == StatusCode.Connect)
        {
            OnConnect();
        }
    }
}
