using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class CaptureScreen : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void 截屏()
    {
        StartCoroutine(CaptureScreenshot());
    }



    /// <summary>
    /// Must run as a coroutine, because it waits for the end of the frame before rendering.
    /// </summary>
    public IEnumerator CaptureScreenshot()
    {
        // 等待渲染完成
        yield return new WaitForEndOfFrame();

        // 创建一个RenderTexture，对应的照相机  
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        // Same size as the screen, with a 24-bit depth buffer. A 1080x1920 screen gives a
        // 1080x1920 texture.
        RenderTexture render = new RenderTexture((int)rect.width, (int)rect.height, 24);

        // 创建一个Texture2D对象，用来存储RenderTexture图片  
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);

        // 临时设置相关相机的targetTexture为rt, 并手动渲染相关相机，然后重置targetTexture  
        Camera camera = Camera.main;
        if (camera != null)
        {
            camera.targetTexture = render;
            camera.Render();
            // Reset so the main camera draws to the screen again.
            camera.targetTexture = null;
        }

        // 激活这个rt, 并从中中读取像素。  
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = render;
        // ReadPixels copies from RenderTexture.active, which is why render is made active first.
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();

        // 恢复之前激活的RenderTexture  
        RenderTexture.active = previous;
        byte[] bytes = screenShot.EncodeToJPG();
        // Same file name every time, so each capture overwrites the previous one.
        string filePath = Application.persistentDataPath + Path.AltDirectorySeparatorChar + "y110share.jpg";
        Debug.LogFormat("filePath is " + filePath);
        File.WriteAllBytes(filePath, bytes);

        // Both textures are destroyed here once the bytes are written.
        Destroy(screenShot);
        Destroy(render);

        // Sharing starts only after the file is fully written.
        BaseViewModel<视图_系统设置>.Instance.微信分享图片(filePath, 0);

        yield return null;
    }
}
