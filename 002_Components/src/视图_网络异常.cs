/*
 * Detects a lost connection and reconnects. A polling loop started in OnStart runs every half
 * second. It shows the view when the connection is lost in the Level3 scene, forces a disconnect
 * on queue-overflow warnings, and calls Connect on each tick while IsReconnect is set. IsReconnect
 * is the shared state: it is set by the poll or by 立即重连 and cleared by OnConnected, which also
 * hides the view once Level3_IPL is Ready. A separate status listener loads the home scene after a
 * user-initiated quit. The loop ends for good when the account was taken over by another login
 * (被其他人顶号).
 */
using System;
using System.Collections;
using MEC;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_网络异常 : BaseViewModel<视图_网络异常>
{
    private CoroutineHandle _coroutineHandle;
    /// <summary>
    /// Counts poll ticks since start or since the last 立即重连; as a byte it wraps to 0 after 255,
    /// about 128 seconds of ticks.
    /// </summary>
    byte _checkCount;

    private void OnEnable()
    {
        NetworkFactory.OnNetworkStatusChanged += OnNetworkChanged;
    }

    private void OnDisable()
    {
        NetworkFactory.OnNetworkStatusChanged -= OnNetworkChanged;
    }

    void OnNetworkChanged(ExitGames.Client.Photon.StatusCode code)
    {
        Debug.LogFormat("视图_网络异常: server reason={0},client reason={1} ", code, GameManager.DisconnectReason);
        // Only a Disconnect status while the client's own reason is 主动退出 goes home; every other
        // status is only logged here.
        if (GameManager.DisconnectReason == GameManager.ClientDisconnectReason.主动退出 &&
            code == ExitGames.Client.Photon.StatusCode.Disconnect)
        {
            Debug.LogFormat("load home scene");
            // This path loads the home scene by name through Addressables, while 返回首页 loads build
            // index 0 through SceneManager.
            UnityEngine.AddressableAssets.Addressables.LoadSceneAsync(GameManager.Settings.HomeSceneName);
        }
    }

    public void 返回首页()
    {
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(0);
    }

    public void 立即重连()
    {
        // Setting IsReconnect makes every later poll tick call Connect until OnConnected clears
        // it; the tick count restarts at 0.
        IsReconnect = true;
        NetworkFactory.Instance.ReConnect();
        _checkCount = 0;
    }

    protected override void OnStart()
    {
        // Started with MonoBehaviour.StartCoroutine, so the loop also stops if the GameObject is
        // deactivated, besides in OnDestroy.
        StartCoroutine(CheckConnect());
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    public void OnConnected()
    {
        // Until Level3_IPL is Ready the view stays shown and IsReconnect stays true, so reconnect
        // attempts go on.
        if (!Components.IPL.Scripts.Level3_IPL.Instance.Ready)
        {
            return;
        }

        View.Hide(true);
        IsReconnect = false;
    }

    IEnumerator CheckConnect()
    {
        while (true)
        {
            // WaitForSeconds uses scaled time, so polling stalls while Time.timeScale is 0.
            yield return new WaitForSeconds(0.5f);
            if (GameManager.DisconnectReason == GameManager.ClientDisconnectReason.被其他人顶号)
            {
                Debug.LogFormat("被其他人顶号，不继续重连");
                yield break;
            }

            // Counted before the check, so the view can first be shown on the third tick, about
            // 1.5 s after start or 立即重连.
            _checkCount++;
            if (NetworkFactory.StatusCode != ExitGames.Client.Photon.StatusCode.Connect && GameManager.VersionValid)
            {
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Level3" &&
                    Components.IPL.Scripts.Level3_IPL.Instance.Ready && IsReconnect == false)
                {
                    // Once IsReconnect is true this block is skipped on later ticks; a loss first
                    // seen on tick 1 or 2 starts reconnecting without showing the view here.
                    IsReconnect = true;
                    if (_checkCount > 2)
                    {
                        View.Show(true);
                    }
                }
            }

            // Queue warning statuses force a disconnect, which the checks above then treat as a
            // lost connection; the other listed statuses do nothing here.
            switch (NetworkFactory.StatusCode)
            {
                case ExitGames.Client.Photon.StatusCode.QueueOutgoingReliableWarning:
                    NetworkFactory.Instance.Disconnect();
                    break;
                case ExitGames.Client.Photon.StatusCode.QueueOutgoingUnreliableWarning:
                    NetworkFactory.Instance.Disconnect();
                    break;
                case ExitGames.Client.Photon.StatusCode.QueueOutgoingAcksWarning:
                    NetworkFactory.Instance.Disconnect();
                    break;
                case ExitGames.Client.Photon.StatusCode.QueueIncomingReliableWarning:
                    NetworkFactory.Instance.Disconnect();
                    break;
                case ExitGames.Client.Photon.StatusCode.QueueIncomingUnreliableWarning:
                    NetworkFactory.Instance.Disconnect();
                    break;
                case ExitGames.Client.Photon.StatusCode.QueueSentWarning:
                    NetworkFactory.Instance.Disconnect();
                    break;
                case ExitGames.Client.Photon.StatusCode.SecurityExceptionOnConnect:
                    break;
                case ExitGames.Client.Photon.StatusCode.ExceptionOnConnect:
                    break;
                case ExitGames.Client.Photon.StatusCode.Connect:
                    break;
                case ExitGames.Client.Photon.StatusCode.Disconnect:
                    break;
                case ExitGames.Client.Photon.StatusCode.Exception:
                    break;
                case ExitGames.Client.Photon.StatusCode.SendError:
                    break;
                case ExitGames.Client.Photon.StatusCode.InternalReceiveException:
                    break;
                case ExitGames.Client.Photon.StatusCode.TimeoutDisconnect:
                    break;
                case ExitGames.Client.Photon.StatusCode.DisconnectByServer:
                    break;
                case ExitGames.Client.Photon.StatusCode.DisconnectByServerUserLimit:
                    break;
                case ExitGames.Client.Photon.StatusCode.DisconnectByServerLogic:
                    break;
                case ExitGames.Client.Photon.StatusCode.TcpRouterResponseOk:
                    break;
                case ExitGames.Client.Photon.StatusCode.TcpRouterResponseNodeIdUnknown:
                    break;
                case ExitGames.Client.Photon.StatusCode.TcpRouterResponseEndpointUnknown:
                    break;
                case ExitGames.Client.Photon.StatusCode.TcpRouterResponseNodeNotReady:
                    break;
                case ExitGames.Client.Photon.StatusCode.EncryptionEstablished:
                    break;
                case ExitGames.Client.Photon.StatusCode.EncryptionFailedToEstablish:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (IsReconnect)
            {
                // While reconnecting, Connect is called on every tick that is not connected, that
                // is, every half second.
                if (NetworkFactory.StatusCode != ExitGames.Client.Photon.StatusCode.Connect)
                {
                    var url = 视图_服务器列表.SelectedServer.url;
                    // Cross-server entry or a global-server session reconnects to the global server
                    // named in the settings (Server1) instead of the selected server.
                    if (GameManager.DisconnectReason == GameManager.ClientDisconnectReason.进入跨服 ||
                        GameManager.GlobalServer)
                    {
                        url = GameManager.Settings.Server1;
                    }
                    else
                    {
                        url = 视图_服务器列表.SelectedServer.url;
                    }

                    GameLog.Info("尝试重连:" + url);
                    NetworkFactory.Instance.Connect(url);
                }
            }
        }
    }

    protected override void OnShowStart()
    {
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

    bool _isReconnect;

    public bool IsReconnect
    {
        get => _isReconnect;
        set => SetProperty(ref _isReconnect, value);
    }
}
