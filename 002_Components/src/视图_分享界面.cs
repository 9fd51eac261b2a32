/*
 * Drives a sharing screen. Three commands capture the camera image to a JPG and hand the file to
 * 视图_系统设置 with a scene index of 0, 1 or 2. On start it asks the server for a ticket using the user
 * id, then downloads a QR image for that ticket into both Image slots. A SubEvent3436 listener,
 * active only while the component is enabled, opens this screen through GraphNodeLoader. Capturing
 * is true while a capture is running, so bindings can observe it.
 */
using System.Collections;
using System.IO;
using Components.Battle.Scripts;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class 视图_分享界面 : BaseViewModel<视图_分享界面>
{
    public Image QrImage1;
    
    public Image QrImage2;
    
    public Camera CaptureCamera;
    
    private ICommand _shareWxFriendCommand;

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.SubEvent3436, On提醒体力不足);
    }
    
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.SubEvent3436, On提醒体力不足);
    }

    private void On提醒体力不足(EventData response)
    {
        GraphNodeLoader.LoadNode("其他", "分享界面");
    }

    public ICommand ShareWxFriendCommand
    {
        get { return _shareWxFriendCommand;} 
        set { SetProperty(ref _shareWxFriendCommand, value); }
    }
    
    private ICommand _shareWxCircleCommand;

    public ICommand ShareWxCircleCommand
    {
        get { return _shareWxCircleCommand;} 
        set { SetProperty(ref _shareWxCircleCommand, value); }
    }
    
    private ICommand _shareWxFavoriteCommand;

    public ICommand ShareWxFavoriteCommand
    {
        get { return _shareWxFavoriteCommand;} 
        set { SetProperty(ref _shareWxFavoriteCommand, value); }
    }

    private bool _capturing;

    public bool Capturing
    {
        get { return _capturing;} 
        set { SetProperty(ref _capturing, value); }
    }
    
    private string _refCode;

    public string RefCode
    {
        get { return _refCode;} 
        set { SetProperty(ref _refCode, value); }
    }

    protected override void OnStart()
    {
        ShareWxFriendCommand = new DelegateCommand(() =>
        {
            OnClickCaptureCommand(0);
        });
        
        ShareWxCircleCommand = new DelegateCommand(() =>
        {
            OnClickCaptureCommand(1);
        });
        
        ShareWxFavoriteCommand = new DelegateCommand(() =>
        {
            OnClickCaptureCommand(2);
        });

        // The ticket request runs once per OnStart, not once per showing. The text returned to the
        // callback is passed straight to LoadQr as the ticket.
        StartCoroutine(NetworkFactory.SendHttpGet("wechat/qr/ticket?user_id=" + GameManager.UserId, "获取ticket失败", result =>
        {
            StartCoroutine(LoadQr(result));
        }));
    }
    
    private void OnClickCaptureCommand(int scene)
    {
        // Sharing is refused while a battle is active: the pop-up message is shown and no capture
        // starts.
        if (BattleManager.IsBattleActive)
        {
            视图_冒泡消息.ShowMessage("战斗中无法分享");
            return;
        }
        StartCoroutine(CaptureScreenshot(scene));
    }

    protected override void OnShowStart()
    {
        // The referral code shown is the user id as text, refreshed on every showing.
        RefCode = GameManager.UserId.ToString();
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
    
    public IEnumerator CaptureScreenshot(int scene)
    {
        Capturing = true;
        // Capturing is set before this wait, so it is already true during the frame in which the
        // capture happens.
        yield return new WaitForEndOfFrame();
        
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        // The render texture and the readback texture both match the current screen size, e.g.
        // 1920x1080. The render texture also has a 24-bit depth buffer.
        var renderTexture = new RenderTexture((int) rect.width, (int) rect.height, 24);
        Texture2D screenShot = new Texture2D((int) rect.width, (int) rect.height, TextureFormat.RGB24, false);
        // The camera renders once into the off-screen texture and is then detached, so it goes
        // back to its normal target.
        CaptureCamera.targetTexture = renderTexture;
        CaptureCamera.Render();
        CaptureCamera.targetTexture = null;
        // ReadPixels reads from RenderTexture.active, so the render texture is made active for the
        // read and the previously active one is restored afterwards.
        RenderTexture prev = RenderTexture.active;
        RenderTexture.active = renderTexture;
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();
        RenderTexture.active = prev;
        
        var bytes = screenShot.EncodeToJPG();
        // The file name is fixed, so each capture overwrites the previous one.
        var filePath = Application.persistentDataPath + Path.AltDirectorySeparatorChar + "y110share.jpg"; //图片保存路径
        Debug.LogFormat("filePath is " + filePath);
        File.WriteAllBytes(filePath, bytes);
        
        
        Capturing = false;
        
        // Both textures are created for each capture and destroyed here, once the JPG bytes have
        // been written.
        Destroy(screenShot);
        Destroy(renderTexture);

        
        // scene is passed through unchanged: 0 from the friend command, 1 from the circle command
        // and 2 from the favorite command.
        视图_系统设置.Instance.微信分享图片(filePath, scene);
        
        yield return null;
    }

    IEnumerator LoadQr(string ticket)
    {
        string imageUri = "https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket=" + ticket;
        if (string.IsNullOrEmpty(imageUri))
        {
            yield break;
        }
        
        using (var uwr = UnityWebRequestTexture.GetTexture(imageUri))
        {
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                var texture = DownloadHandlerTexture.GetContent(uwr);
                // The sprite covers the whole texture with its pivot at the centre, and the same
                // sprite instance is assigned to both images.
                var sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height),
                    new Vector2(0.5f, 0.5f));
                QrImage1.sprite = sprite;
                QrImage2.sprite = sprite;
            }
        }
    }
}
