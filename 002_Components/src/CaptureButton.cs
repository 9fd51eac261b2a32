/*
 * Turns a button click into a screenshot of the main camera, saves it as a JPEG under the
 * persistent data path and publishes it to TapMoment with the Content text. Awake connects the
 * click and looks up the camera, the master canvas and the player input object by name. The
 * capture coroutine switches the canvas to camera mode and hides the input object for the shot. It
 * restores both in finally. The isCapturing flag drops clicks that arrive while a capture is still
 * running.
 */
using System;
using System.Collections;
using System.IO;
using Doozy.Engine.UI;
using TapTap.Moment;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CaptureButton : MonoBehaviour
{
    private Button _button;
    public string Content;
    private Camera captureCamera;
    private UICanvas canvas;
    private GameObject mmoContainer;

    /// <summary>
    /// Stays set for the whole coroutine, including the wait for end of frame, so a second click
    /// before then ends at once.
    /// </summary>
    private bool isCapturing = false;

    private void Awake()
    {
        _button = GetComponent<Button>();
        if (_button == null)
        {
            Debug.LogErrorFormat("CaptureButton 按钮不存在 {0}", this.gameObject.name);
            return;
        }

        _button.onClick.AddListener(OnClick);
        
        captureCamera = Camera.main;
        canvas = GameObject.Find("Canvas - MasterCanvas Expand").GetComponent<UICanvas>();
        mmoContainer = GameObject.Find("Player Input Controller");

        if (captureCamera != null)
            Debug.LogFormat("*** captureCamera ready");
        if (canvas != null)
            Debug.LogFormat("*** canvas ready");
        if (mmoContainer != null)
            Debug.LogFormat("*** mmoContainer ready");
    }

    private void OnDestroy()
    {
        _button.onClick.RemoveAllListeners();
    }

    private void OnClick()
    {
        一键发布();
    }

    public void 一键发布()
    {
        StartCoroutine(CaptureScreenshot());
    }

    public IEnumerator CaptureScreenshot()
    {
        if(isCapturing)
            yield break;
        isCapturing = true;
        
        // Overlay canvases are not drawn into a camera's target texture; camera mode lets the UI
        // be rendered with the camera.
        canvas.Canvas.renderMode = RenderMode.ScreenSpaceCamera;
        mmoContainer.SetActive(false);

        // Waits until the frame has finished rendering, so the mode change and the hidden object
        // take effect before the capture.
        yield return new WaitForEndOfFrame();

        try
        {
            // 截图范围，宽高使用屏幕宽高
            var rect = new Rect(0, 0, Screen.width, Screen.height);
            // Uses a 24-bit depth buffer; on a 1920x1080 screen both textures are 1920x1080 and
            // rect reads them in full.
            var renderTexture = new RenderTexture((int)rect.width, (int)rect.height, 24);
            var screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            
            // The camera renders once into the texture and is then pointed back at the screen.
            captureCamera.targetTexture = renderTexture;
            captureCamera.Render();
            captureCamera.targetTexture = null;

            // ReadPixels reads from whichever render texture is active, so the active one is
            // swapped only for that read and then restored.
            var currentRT = RenderTexture.active;
            
            RenderTexture.active = renderTexture;
            screenShot.ReadPixels(rect, 0, 0);
            
            screenShot.Apply();
            
            RenderTexture.active = currentRT;

            var bytes = screenShot.EncodeToJPG();
            
            // The file name is always the same, so each capture overwrites the previous file.
            var filePath = Application.persistentDataPath + Path.AltDirectorySeparatorChar + "y110share.jpg";
            Debug.LogFormat("filePath is " + filePath);
            File.WriteAllBytes(filePath, bytes);
            
            UnityEngine.Object.Destroy(screenShot); // 释放内存
            UnityEngine.Object.Destroy(renderTexture);

            var content = Content;
            var media = new string[]
            {
                filePath, // 本地图片，基于本地路径读取图片文件并进行分享
            };
            TapMoment.Publish(Orientation.LANDSCAPE, media, content);
            
        }catch(Exception e){
            Console.WriteLine(e);
            // The exception is rethrown after it is written out, which stops the coroutine;
            // finally still restores the UI.
            throw;
        }
        finally
        {
            // Restores overlay mode and the input object and clears the flag on both success and
            // failure.
            canvas.Canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            mmoContainer.SetActive(true);
            
            isCapturing = false;
        }
    }
}
