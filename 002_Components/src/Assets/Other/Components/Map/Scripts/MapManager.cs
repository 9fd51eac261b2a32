/*
 * Keeps one map active in the scene and streams its sprite tiles around a position. A network
 * LoadMap sub-event looks up the map meta by id and starts LoadMapAsync, which activates the
 * matching prefab from MapList, rescans the A* graph, respawns teleporters, sets the music and
 * teleports the hero. LoadClips loads tiles near a point, and ClearUnUsedClips destroys tiles
 * outside a wider box or from other maps. Tiles are created inactive, so ShowActiveClips is what
 * shows the last LoadClips set. LoadMapAsync and LoadClips share one boolean flag, so only one of
 * them runs its guarded section at a time, while battle start and end messages hide and restore
 * the map, mask and teleporters and swap the music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Components.Battle.Scripts;
using Components.Events;
using Components.Mmo.Scripts;
using Doozy.Engine;
using Doozy.Engine.Soundy;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

namespace Assets.Other.Components.Map.Scripts
{
    public class MapManager : MMSingleton<MapManager>
    {
        /// <summary>
        /// Reads through Instance, so the singleton must exist; it is null until the first
        /// LoadMapAsync sets a current map.
        /// </summary>
        public static Hope.Common.Meta.Model.MapObject Meta
        {
            get
            {
                if (Instance._currentGameMap == null)
                {
                    return null;
                }
                return Instance._currentGameMap.Meta;
            }
        }
        private Dictionary<string,byte[]> _graphCache = new Dictionary<string, byte[]>();
        private MapHandler _mapHandler = new MapHandler();

        public class MapHandler
        {
            public AsyncOperationHandle<GameObject> BigMapHandler;
            public GameObject BigMap;
            public GameObject Mask;

            public AsyncOperationHandle<GameObject> MiniMapHandler;

            public AsyncOperationHandle<GameObject> MaskHandler;

            public AsyncOperationHandle<TextAsset> PathHandler;
        }
 /// <summary>
 /// Set only at the end of Awake, after the message and network listeners are registered.
 /// </summary>
 public static bool IsReady;

        public List<GameObject> MapList;
        public Transform TeleportContainer, MapClipContainer, MaskContainer;

        /// <summary>
        /// Inspector value: Awake copies it into ViewDistanceEnter, so the 25,15 initializer below
        /// never survives Awake.
        /// </summary>
        public Vector2 ViewDistanceEnterV2 = new Vector2(8f, 8f);

        public Hope.Common.Model.Vector ViewDistanceEnter { get; set; } = new Vector(25f, 15f);
        /// <summary>
        /// Replaced in Awake by the enter distance plus 5 on each axis, e.g. 8,8 becomes 13,13. A
        /// tile loaded at the edge of the enter box is therefore only cleared after the position
        /// moves 5 more units away.
        /// </summary>
        public Hope.Common.Model.Vector ViewDistanceExit { get; set; } = new Vector(10f, 10f);

        /// <summary>
        /// One GameMap per map meta, reused when a map is entered again.
        /// </summary>
        private readonly Dictionary<MapObject, GameMap> _gameMaps = new Dictionary<MapObject, GameMap>();

        private AsyncOperationHandle<GameObject> _elementOperation;

        private AsyncOperationHandle<GameObject> _groundOperation;
        private AsyncOperationHandle<TextAsset> _graphOperation;

        private GameMap _currentGameMap;

        private GameObject currentMapGameObject;

        /// <summary>
        /// Byte counters: a region count above 255 wraps, e.g. 300 becomes 44.
        /// </summary>
        private byte _clipAmount;
        private byte _clipLoaded;
        /// <summary>
        /// The regions chosen by the last LoadClips; ShowActiveClips activates these.
        /// </summary>
        private List<MapRegion> _activeRegions = new List<MapRegion>();
        /// <summary>
        /// Every region whose tile load has started, used by LoadClip to skip repeats and by
        /// ClearUnUsedClips to find tiles to release.
        /// </summary>
        private readonly HashSet<MapRegion> _regionList = new HashSet<MapRegion>();

        protected override void Awake()
        {
            base.Awake();

            ViewDistanceEnter = new Vector(ViewDistanceEnterV2.x, ViewDistanceEnterV2.y);
            ViewDistanceExit = ViewDistanceEnter + new Vector(5f, 5f);

            // Both overloads of OnMMEvent are registered here and removed again in OnDestroy.
            Message.AddListener<BattleStartMessage>(OnMMEvent);
            Message.AddListener<BattleEndMessage>(OnMMEvent);

            NetworkFactory.AddSubEventListener(SubEventCode.LoadMap, 加载地图);
            IsReady = true;
        }

        protected void OnDestroy()
        {
            Message.RemoveListener<BattleStartMessage>(OnMMEvent);
            Message.RemoveListener<BattleEndMessage>(OnMMEvent);

            NetworkFactory.RemoveSubEventListener(SubEventCode.LoadMap, 加载地图);
        }

        private void 加载地图(EventData response)
        {
            GameUtils.TryReadDic(response.Parameters, (byte) ParameterKeyCode.MapId, out byte mapId);
            GameUtils.TryReadDic(response.Parameters, (byte) ParameterKeyCode.Position, out Hope.Common.Model.Vector position);
            // With no meta for the id, nothing is loaded and nothing is logged.
            MapObject m = MetaTable<MapObject>.ItemList.FirstOrDefault(p => p.Id == mapId);
            if (m != null)
            {
                Debug.LogFormat("开始加载地图 {0},{1},{2}", m.Name, position, m.Size);
                StartCoroutine(LoadMapAsync(m, position));
            }
        }

        /// <summary>
        /// On battle start, plays the map's BG2 track, hides the mask, teleporters and map object,
        /// and stops the hero.
        /// </summary>
        private void OnMMEvent(BattleStartMessage obj)
        {
            if (_currentGameMap != null)
            {
                SoundyManager.StopAllSounds();
                SoundyManager.Play("地图背景音乐", _currentGameMap.Meta.BG2);

                Debug.LogFormat($"-----播放战斗音乐{_currentGameMap.Meta.BG2}");

                if (_mapHandler.Mask != null)
                {
                    _mapHandler.Mask.SetActive(false);
                }
            }
            TeleportContainer.gameObject.SetActive(false);
            if (HeroManager.Instance != null)
            {
                HeroManager.Instance.StopMove();
            }
            if (currentMapGameObject != null)
            {
                currentMapGameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Reverses the battle-start handler with BG1, but does not resume hero movement.
        /// </summary>
        private void OnMMEvent(BattleEndMessage obj)
        {
            if (_currentGameMap != null)
            {
                SoundyManager.StopAllSounds();
                SoundyManager.Play("地图背景音乐", _currentGameMap.Meta.BG1);

                if (_mapHandler.Mask != null)
                {
                    _mapHandler.Mask.SetActive(true); 
                }
            }
            TeleportContainer.gameObject.SetActive(true);
            if (currentMapGameObject != null)
            {
                currentMapGameObject.SetActive(true);
            }
        }

        public IEnumerator LoadMapAsync(MapObject map, Vector p)
        {
            // Waits until no other map or clip coroutine holds the flag.
            yield return EnterMapWriteLock();

            // Instance MMO objects are cleared only when switching to a different map; on the
            // first load Meta is null, so this is skipped.
            if (Meta != null && Meta.Id != map.Id)
            {
                MmoManager.Instance.ClearInstanceMmo();
            }

            if (!_gameMaps.TryGetValue(map, out _currentGameMap))
            {
                _currentGameMap = new GameMap(map);
                _gameMaps.Add(map, _currentGameMap);
            }

            Debug.LogFormat("加载地图:" + map.Name + "," + map.Prefab);
            // Only the prefab whose name equals map.Prefab stays active. If none matches,
            // currentMapGameObject keeps its previous reference.
            foreach (GameObject m in MapList)
            {
                if (m.name != map.Prefab)
                {
                    m.SetActive(false);
                }
                else
                {
                    m.SetActive(true);
                    currentMapGameObject = m;
                }
            }
            // Scanning after the prefab switch makes the pathfinding graph match the newly active
            // map.
            AstarPath.active.Scan();

            // The flag covers only the prefab switch and scan; teleporters, music and hero
            // placement follow outside it.
            ExitMapWriteLock();

            Instance.LoadTeleports();

            Resources.UnloadUnusedAssets();
            GC.Collect();

            视图_小地图HUD.Instance.MapName = map.Name;
            // During a battle the map track is left alone; the battle-end handler plays BG1 later.
            if (BattleManager.IsBattleActive == false)
            {
                SoundyManager.StopAllSounds();
                SoundyManager.Play("地图背景音乐", map.BG1);
            }

            Debug.LogFormat("成功加载地图 {0}({1},出生在{2})", map.Name, map.Size, VectorConverter.VectorToVector2(p));
            // MapReady is sent before the hero is moved to the spawn point.
            NetworkFactory.SendOperationEvent(OperationEventCode.MapReady);

            HeroManager.Instance.TeleportMain(VectorConverter.VectorToVector2(p));

            if (LevelLoadingScreen.Instance.isLoading)
            {
                LevelLoadingScreen.AddProgress(0.1f);
                yield return new WaitForSeconds(0.1f);
                LevelLoadingScreen.Hide();
            }

            // Map id 18 sets AtHome true; every other id sets it false.
            if (map.Id == 18)
            {
                视图_Dock.Instance.AtHome = true;
            }
            else
            {
                视图_Dock.Instance.AtHome = false;
            }
        }

        public IEnumerator LoadClips(Vector p)
        {
            yield return EnterMapWriteLock();

            // The view box is p plus or minus ViewDistanceEnter, e.g. p=(100,50) and 8,8 gives
            // (92,42) to (108,58), then clipped to the map area.
            BoundingBox view = new BoundingBox
            {
                Min = p - ViewDistanceEnter,
                Max = p + ViewDistanceEnter
            };

            BoundingBox bb = view.IntersectWith(_currentGameMap.Area);
            IEnumerable<MapRegion> r = _currentGameMap.GetRegions(bb);

            // The counters are reset before the loaders start, so each LoadClip adds to a fresh
            // count.
            _clipAmount = (byte)r.ToList().Count;
            _clipLoaded = 0;

            _activeRegions.Clear();
            foreach (MapRegion re in r)
            {
                _activeRegions.Add(re);
                // Every region gets a LoadClip, including ones already loaded, which count
                // themselves without loading again.
                StartCoroutine(LoadClip(re));
            }
            // The flag stays held until all tiles are counted; with zero regions, 0 >= 0 passes at
            // once.
            yield return new WaitUntil(ClipFullLoaded);

            ExitMapWriteLock();
        }
        public void ShowActiveClips()
        {
            foreach (MapRegion re in _activeRegions)
            {
                re.GameObject.SetActive(true);
            }
        }

        public void ClearUnUsedClips(Vector p)
        {
            // The exit box uses the wider ViewDistanceExit, so tiles just outside the enter box
            // survive.
            BoundingBox view = BoundingBox.CreateFromPoints(new[] { p - ViewDistanceExit, p + ViewDistanceExit });

            if(_currentGameMap == null)
            {
                return;
            }

            BoundingBox bb = view.IntersectWith(_currentGameMap.Area);
            IEnumerable<MapRegion> r = _currentGameMap.GetRegions(bb);
            // Expired regions are all regions of the current map outside the exit box.
            IEnumerable<MapRegion> expire = _currentGameMap.Regions.Except(r);

            foreach (MapRegion e in expire)
            {
                _regionList.Remove(e);
                // A region whose tile is still loading has no GameObject yet and is only dropped
                // from _regionList.
                if (e.GameObject != null)
                {
                    Destroy(e.GameObject);
                    if (e.SpriteHandler.IsValid())
                    {
                        Addressables.Release(e.SpriteHandler);
                    }
                    e.SpriteHandler = default;
                }
            }

            // A copy is iterated because removing from the HashSet while enumerating it would
            // throw; this pass drops tiles of maps other than the current one.
            foreach (MapRegion unUsed in _regionList.ToList())
            {
                if (unUsed.MapMeta.Id != _currentGameMap.Meta.Id)
                {
                    _regionList.Remove(unUsed);
                    if (unUsed.GameObject != null)
                    {
                        Destroy(unUsed.GameObject);
                        if (unUsed.SpriteHandler.IsValid())
                        {
                            Addressables.Release(unUsed.SpriteHandler);
                        }
                        unUsed.SpriteHandler = default;
                    }
                }
            }
        }

        /// <summary>
        /// Resets both counters when it reports done, so the next WaitUntil starts from zero.
        /// </summary>
        private bool ClipFullLoaded()
        {
            if (_clipLoaded >= _clipAmount)
            {
                _clipAmount = 0;
                _clipLoaded = 0;
                return true;
            }
            return false;
        }

        private IEnumerator LoadClip(MapRegion r)
        {
            // The region is added before the first yield, so a second LoadClip for it in the
            // meantime skips the load.
            if (!_regionList.Contains(r))
            {
                _regionList.Add(r);

                //异步载入切片贴图
                r.SpriteHandler = Addressables.LoadAssetAsync<Sprite>($"地图/切片/{_currentGameMap.Meta.Prefab}/{_currentGameMap.Meta.Prefab}_{r.Index}.png");
                yield return r.SpriteHandler;

                r.GameObject = new GameObject(r.ToString())
                {
                    isStatic = true
                };
                r.GameObject.transform.parent = MapClipContainer;
                r.GameObject.AddComponent<SpriteRenderer>().sprite = r.SpriteHandler.Result;
                // Tiles are 5.12 units square and placed by their centre, e.g. X=2,Y=3 gives
                // (12.8, 17.92, 100).
                r.GameObject.transform.position = new UnityEngine.Vector3(5.12f * (r.X + 0.5f), (5.12f * (r.Y + 0.5f)), 100);
                // Created hidden; ShowActiveClips turns it on.
                r.GameObject.SetActive(false);
            }

            // Counted whether the tile was loaded now or earlier, so ClipFullLoaded can reach the
            // total.
            _clipLoaded++;
        }

        public void LoadTeleports()
        {
            //删除以前的传送点
            int count = TeleportContainer.childCount;
            // Destroy is deferred to the end of the frame, so childCount and the child indexes
            // stay valid during this loop.
            for (int i = 0; i < count; i++)
            {
                Destroy(TeleportContainer.GetChild(i).gameObject);
            }

            // Each teleporter whose From equals the current map name is instantiated
            // asynchronously and configured in its Completed callback.
            foreach (TeleporterObject t in MetaTable<TeleporterObject>.ItemList.Where(p => p.From == _currentGameMap.Meta.Name).ToList())
            {
                Addressables.InstantiateAsync("Teleporter", TeleportContainer, true).Completed += obj =>
                {
                    MmoTeleporter tel = obj.Result.GetComponent<MmoTeleporter>();
                    tel.TeleportId = t.Id;
                    tel.FromName = t.From;
                    tel.TargetName = t.Target;
                    UnityEngine.Vector3 v = VectorConverter.VectorToVector2(t.TeleportPosition);
                    tel.transform.position = new UnityEngine.Vector3(v.x, 0.1f, v.z);
                };
            }
        }

        /// <summary>
        /// A cooperative flag polled by coroutines on the main thread, not a thread lock.
        /// </summary>
        private bool _isMapEnumeratorLocked = false;
        /// <summary>
        /// Polls once per frame until the flag is free, then takes it; every caller must later call
        /// ExitMapWriteLock.
        /// </summary>
        private IEnumerator EnterMapWriteLock()
        {
            while (_isMapEnumeratorLocked) yield return new WaitForEndOfFrame();
            _isMapEnumeratorLocked = true;
        }

        private void ExitMapWriteLock()
        {
            _isMapEnumeratorLocked = false;
        }
    }


    
}
