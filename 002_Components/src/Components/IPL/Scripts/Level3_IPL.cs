/*
 * Builds the main game scene's interface and tells the server the client is ready. The IPL
 * coroutine runs on Start when the patch is ready, and again whenever a successful select-server
 * response arrives while this scene is active. It resets hero, MMO and battle state, instantiates
 * the labelled UI prefabs on the first run only, then loads the dock node and sends the ready and
 * finish-load events. The response listener is added in OnEnable and removed in OnDisable, so a
 * disabled or destroyed component receives no responses.
 */
using System.Collections;
using System.Collections.Generic;
using Components.Battle.Scripts;
using Components.Mmo.Scripts;
using Doozy.Engine.Nody;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Plugins.AntiAddictionUIKit;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;

namespace Components.IPL.Scripts
{
    /// <summary>
    /// 主战界面启动
    /// </summary>
    public class Level3_IPL : MonoBehaviour
    {
        public static Level3_IPL Instance;

        public Transform DynamicViewContainer;
        public Transform ShrinkCanvas;
        /// <summary>
        /// False while IPL runs; set to true once the UI is in place, before the ready events are
        /// sent.
        /// </summary>
        public bool Ready;
        
        /// <summary>
        /// Set after the first full UI load, so later runs skip instantiation and reuse the
        /// existing views.
        /// </summary>
        private bool uiLoaded;

        private void OnEnable()
        {
            NetworkFactory.AddResponseListener(OperationCode.SelectServer, OnEnterGame);
        }
        
        private void OnDisable()
        {
            NetworkFactory.RemoveResponseListener(OperationCode.SelectServer, OnEnterGame);
        }

        private void OnDestroy()
        {
            // Leaving the scene clears the selected player id.
            视图_选择角色.PlayerId = 0;
            
            Debug.LogFormat("TapTap*******************TapTap  离开游戏场景，停止计时");
            AntiAddictionUIKit.LeaveGame();
        }
        
        private void OnEnterGame(OperationResponse response)
        {
            if (response.ReturnCode != 0)
            {
                Debug.LogFormat("进入游戏失败 : {0}", response.DebugMessage);
                return;
            }

            // A successful response outside the level scene is ignored, so the load runs only
            // where its containers exist.
            if (SceneManager.GetActiveScene().name != GameManager.Settings.LevelSceneName) return;
            StartCoroutine(IPL());
        }

        void Awake()
        {
            Instance = this;
        }

        // Start is called before the first frame update
        private void Start()
        {
            if (视图_更新进度.PatchReady)
            {
                StartCoroutine(IPL());
            }
            else
            {
                Debug.LogFormat("patch not ready, will goto scene0");
                SceneManager.LoadSceneAsync(0);
            }
        }
        
        IEnumerator IPL()
        {
            Ready = false;
			
            HeroManager.IsFirstLoadFinished = false;
            
            MmoManager.Instance.MmoViewModelList.Clear();
            MmoManager.Instance.NpcViewModelList.Clear();

            HeroManager.ClientReady = false;
            BattleManager.Instance.BTEndBattle();

            // Keys are tracked across both label queries, so a prefab matching both labels is
            // instantiated once, in the main container.
            HashSet<string> loadedKey = new HashSet<string>();
            
            if (!uiLoaded)
            {
                Debug.LogFormat("test777 开始加载场景资源");
                // Destroy is deferred to the end of the frame, so child indices stay stable while
                // this loop walks them.
                for (int i = 0; i < DynamicViewContainer.childCount; i++)
                {
                    // 销毁每个子物体  
                    Destroy(DynamicViewContainer.GetChild(i).gameObject);
                }
                LevelLoadingScreen.SetProgress(0);
                var locationsHandler = Addressables.LoadResourceLocationsAsync(new List<string>() { GameManager.Settings.Level3_UI_Label }, Addressables.MergeMode.Intersection);
                yield return locationsHandler;
                var locations = new List<UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation>();
                foreach (var item in locationsHandler.Result)
                {
                    if(loadedKey.Contains(item.PrimaryKey)) continue;
                    loadedKey.Add(item.PrimaryKey);
                    locations.Add(item);
                }
                // The UI prefabs share 70% of the progress bar; 7 locations give 0.1 each, for
                // example. With no locations the float division gives infinity, but the loop never
                // adds it.
                var uiProgress = 0.7f / locations.Count;
                Debug.LogFormat("test777 加载UI:" + locations.Count);
                foreach (var loc in locations)
                {
                    var instHandler = Addressables.InstantiateAsync(loc,DynamicViewContainer);
                    yield return instHandler;
                    instHandler.Result.SetActive(true);
                    
                    LevelLoadingScreen.AddProgress(uiProgress);
                }
                // Releasing the location handle frees the lookup result, not the instances created
                // from it.
                Addressables.Release(locationsHandler);
                
                var shrinkLocationsHandler = Addressables.LoadResourceLocationsAsync(new List<string>() { GameManager.Settings.Level3_Shrink_UI_Label }, Addressables.MergeMode.Intersection);
                yield return shrinkLocationsHandler;
                var shrinkLocations = new List<UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation>();
                foreach (var item in shrinkLocationsHandler.Result)
                {
                    if(loadedKey.Contains(item.PrimaryKey)) continue;
                    loadedKey.Add(item.PrimaryKey);
                    shrinkLocations.Add(item);
                }
                foreach (var loc in shrinkLocations)
                {
                    var instHandler = Addressables.InstantiateAsync(loc,ShrinkCanvas);
                    yield return instHandler;
                    instHandler.Result.SetActive(true);
                }
                Addressables.Release(shrinkLocationsHandler);

                // The shrink UI and the finishing steps add 0.1, bringing this coroutine's share
                // to 0.8.
                LevelLoadingScreen.AddProgress(0.1f);
                uiLoaded = true;
            }
            else
            {
                // A rerun loads nothing, so the loading screen's flag is cleared directly.
                LevelLoadingScreen.Instance.isLoading = false;
            }

            Ready = true;
            
            // 加载固定UI NodeBody
            GraphNodeLoader.LoadNode("Dock", "非战斗边栏");
            
           
            NetworkFactory.SendOperationEvent(OperationEventCode.CliReady);
            
            Debug.LogFormat("场景资源加载完毕");

            NetworkFactory.SendOperationEvent(OperationEventCode.CliFinishLoad);

            if (视图_广告特权.Instance != null)
            {
                视图_广告特权.Instance.OnSceneReady();
            }
        }
        
    }
}
