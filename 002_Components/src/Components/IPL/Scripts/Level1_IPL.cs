/*
 * Runs the first level's start-up. Awake sets the static instance and mutes or unmutes the audio
 * source from the stored music setting. Start either starts the loading coroutine or, when the
 * patch is not ready, goes back to scene 0. The coroutine loads the server list and then the
 * player's characters in order, hides the loading message, and raises the event that moves the UI
 * flow on. OnUserLogin reloads only the characters after a login.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Doozy.Engine;
using Doozy.Engine.UI;
using Hope.Common.Meta;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using Plugins.AntiAddictionUIKit;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Components.IPL.Scripts
{
    public class Level1_IPL : MonoBehaviour
    {

        public static Level1_IPL Instance; 

        public Transform DynamicViewContainer;
        
        public AudioSource AudioSource;
        
        private void Awake()
        {
            Instance = this;

            // A missing MusicStatus key defaults to 1, so music plays unless some value other than
            // 1 was saved.
            if (PlayerPrefs.GetInt("MusicStatus", 1) == 1)
            {
                AudioSource.mute = false;
            }
            else
            {
                AudioSource.mute = true;
            }
        }
        
        
        // Start is called before the first frame update
        private void Start()
        {
            Debug.LogFormat("---------- ass = " + Assembly.GetAssembly(typeof(ServerObject)));
            LoadingViewModel.ShowMessage("请稍后");
            if (视图_更新进度.PatchReady)
            {
                StartCoroutine(IPL());
            }
            else
            {
                Debug.LogFormat("patch not ready, will goto scene0");
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(0);
            }

            Debug.LogFormat("TapTap*******************TapTap 游戏回到首页，停止计时");
            // This runs on both branches, including when the scene is being left for scene 0.
            AntiAddictionUIKit.LeaveGame();
        }

        IEnumerator IPL()
        {
            LoadingViewModel.ShowMessage("获取服务器列表");
            yield return 视图_服务器列表.Instance.LoadServers();
            yield return 视图_服务器列表.Instance.LoadMyPlayers();
            
            LoadingViewModel.Hide();
            // Waiting zero seconds still yields until a later frame, so the hide takes effect
            // before the event is sent.
            yield return new WaitForSeconds(0);
            
            GameEventMessage.SendEvent("Level1 IPL 1");
        }

        public void OnUserLogin()
        {
            StartCoroutine(视图_服务器列表.Instance.LoadMyPlayers());
        }

        IEnumerator LoadAnnouncement()
        {
            var webRequest = UnityWebRequest.Get(GameManager.Settings.ApiServer + "/announcementV2");

            // 发送请求  
            yield return webRequest.SendWebRequest();

            // 检查是否有错误  
            if (!webRequest.isHttpError && !webRequest.isNetworkError)
            {
                // Only a response with no HTTP or network error replaces the stored announcement;
                // a failure leaves it unchanged.
                视图_公告.Announcement = JsonConvert.DeserializeObject<AnnouncementObject>(webRequest.downloadHandler.text);
            }

            
        }
    }
}
