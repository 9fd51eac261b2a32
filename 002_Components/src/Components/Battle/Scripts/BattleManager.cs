/*
 * Drives the client side of a battle scene: it listens for network battle events, turns unit
 * snapshot dictionaries into BattleClientUnitSnapshot objects, and keeps BattleItemViewModelList
 * in step with them, one view model per CombatSeat. Live and watched battles arrive through
 * OnFightEvent. Recorded battles arrive whole through On战斗_战斗录像 and are stepped round by round
 * with 播放下一回合 and 播放上一回合, with OnVideoDone moving to the next round. StartBattle and BTEndBattle
 * switch cameras and battle maps and set the static BattleType, IsBattleActive and HeroCamp values
 * that the other handlers check. Each refresh follows the same order: ParseSnapShot fills
 * Snapshots, ResetAllModels drops view models whose seat or position no longer matches, then
 * AddBattleUnit creates or updates the rest before BattleGround.Play runs the actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Other.Components.Map.Scripts;
using Assets.Scripts.视图;
using Doozy.Engine.Nody;
using ExitGames.Client.Photon;
using Hope.Common.Code;

using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MoreMountains.Feedbacks;
using MongoDB.Bson;
using Newtonsoft.Json;
using Peppermint.DataBinding;
using TMPro;
using UnityEngine;


namespace Components.Battle.Scripts
{
    public class BattleManager : BindableMonoBehaviour
    {
        /// <summary>
        /// Sub-event listeners follow enable and disable, so shout messages and whole recordings
        /// are handled only while this component is active; the main battle event listener instead
        /// follows Start and OnDestroy.
        /// </summary>
        private void OnEnable()
        {
            NetworkFactory.AddSubEventListener(SubEventCode.战斗_喊话, OnMmo_战斗喊话);
            NetworkFactory.AddSubEventListener(SubEventCode.战斗_战斗录像, On战斗_战斗录像);

        }

        private void OnDisable()
        {
            NetworkFactory.RemoveSubEventListener(SubEventCode.战斗_喊话, OnMmo_战斗喊话);
            NetworkFactory.RemoveSubEventListener(SubEventCode.战斗_战斗录像, On战斗_战斗录像);
            
        }
        /// <summary>
        /// StartBattle and BTEndBattle always switch these two cameras to opposite states, so both
        /// must be assigned before a battle starts.
        /// </summary>
        public Camera BattleCamera;
        public Camera MainCamera;

        public MoreMountains.Feedbacks.MMFeedbacks DamageFeedback;
        public Transform FeedbackTransform;
        /// <summary>
        /// Rate-limited by DamageCooldown: with the default 0.3 s, hits at 1.0 s and 1.2 s play
        /// once, and a hit at 1.35 s plays again. _lastDamageTakenAt starts at -10, so the first
        /// hit plays unless the cooldown is set above ten seconds.
        /// </summary>
        public void PlayDamageFeedback()
        {
                if (Time.time - _lastDamageTakenAt < DamageCooldown)
                {
                    return;
                }

                _lastDamageTakenAt = Time.time;

                // The null-conditional guards only DamageFeedback; FeedbackTransform must still be
                // assigned.
                DamageFeedback?.PlayFeedbacks(FeedbackTransform.position);

        }
        
        /// <summary>
        /// Receives a whole recording: parameter 1 holds one list of unit snapshot dictionaries per
        /// round, and parameter 2 holds one list of action dictionaries per round. It is refused
        /// unless BattleType is 空闲.
        /// </summary>
        private void On战斗_战斗录像(EventData response)
         {
             if (BattleType != ClientBattleType.空闲)
             {
                 视图_冒泡消息.ShowMessage("有未结束的客户端战斗,无法播放录像");
                 return;
             }
             response.TryReadDic(1, out IList battleInfoList);
             response.TryReadDic(2, out IList battleVideoList);
             _battleVideoInfo=new BattleVideoInfo();
             // The two lists are paired by index, so round i gets its snapshots from
             // battleInfoList[i] and its actions from battleVideoList[i]; battleVideoList needs at
             // least as many entries as battleInfoList.
             for (var i = 0; i < battleInfoList.Count; i++)
             {
                  BattleRoundVideoInfo roundVideoInfo = new BattleRoundVideoInfo();
                  foreach (Dictionary<byte, object> info in (IList) battleInfoList[i])
                  {
                      roundVideoInfo.Snapshots.Add(info);
                  }
                  foreach (Dictionary<byte, object> video in (IList) battleVideoList[i])
                  {
                      roundVideoInfo.Videos.Add(video);
                  }
                  _battleVideoInfo.Records.Add(roundVideoInfo);
             }
            
             Debug.LogFormat("收到了{0}条记录",_battleVideoInfo.Records.Count);
             foreach (BattleRoundVideoInfo roundVideoInfo in _battleVideoInfo.Records)
             {
                 Debug.LogFormat("----第{0}回合包含{1}单位,{2}条录像",roundVideoInfo.Round,roundVideoInfo.Snapshots.Count,roundVideoInfo.Videos.Count);
             }
             
             // The index is set to -1 so that the 播放下一回合 call below advances it to 0, the first
             // round. StartBattle must run before that call, because it sets BattleType and
             // IsBattleActive and clears units left over from an earlier battle.
             _videoNumber=-1;
             StartBattle(BattleCamp.策略创作者, ClientBattleType.战斗录像);
            播放下一回合();
         }
        
        private BattleUnitId _battleActionTargetId;
        private object _battleActionFunctionId;

        private BattleClientBehaviorTypeCode _battleActionType = BattleClientBehaviorTypeCode.普通攻击;
        
        
/// <summary>
/// When true, OnClickTarget ignores clicks. The field is static, so it applies to every
/// BattleManager.
/// </summary>
public static bool Readonly;
 
       
        /// <summary>
        /// These are base facing angles in degrees. AddBattleUnit gives HeroCamp units rightAngle
        /// and all other units leftAngle, each plus the model's RotationFix; the defaults are 180
        /// degrees apart, so the two sides face opposite directions.
        /// </summary>
        public float leftAngle=135;
        public float rightAngle=315;


        /// <summary>
        /// Runs when the played actions finish. In a live or watched battle it tells the server
        /// that playback is done. In a recording it advances while rounds remain and ends the
        /// battle after the last one: with 3 records it advances from index 0 and from index 1, and
        /// ends at index 2. In the 空闲 state it does nothing.
        /// </summary>
        public void OnVideoDone()
        {
            if (BattleType == ClientBattleType.实时战斗||BattleType==ClientBattleType.观战)
            {
                NetworkFactory.SendOperation(OperationCode.播放录像完成);
            }
            else if (BattleType == ClientBattleType.战斗录像)
            {
                if (_videoNumber < _battleVideoInfo.Records.Count - 1)
                {
                    播放下一回合();
                }
                else
                {
                    BTEndBattle();
                }
            }
        }
        
        /// <summary>
        /// Advances _videoNumber and clamps it to the last record, so calling it on the last round
        /// replays that round instead of reading past the end. The round shown in 战斗界面 is
        /// one-based. Every round rebuilds its units from its own snapshot before its actions play,
        /// so rounds can be shown in any order.
        /// </summary>
        public void 播放下一回合()
        {
            _videoNumber++;
            if (_videoNumber + 1 >= _battleVideoInfo.Records.Count)
            {
                _videoNumber = _battleVideoInfo.Records.Count - 1;
            }

            if (战斗界面.Instance != null)
            {
                战斗界面.Instance.Round = (short) (_videoNumber+1);
                Debug.LogFormat("开始播放第{0}回合", 战斗界面.Instance.Round);
            }
            BattleRoundVideoInfo roundVideo = _battleVideoInfo.Records[_videoNumber];
            List<Dictionary<byte, object>> battleInfo = roundVideo.Snapshots;
            List<Dictionary<byte, object>> battleVideo = roundVideo.Videos;
            
            ParseSnapShot(battleInfo);
                        
            ResetAllModels();
            // The third argument is true for recorded rounds; PlayVideo passes false for live
            // actions.
            BattleGround.Play(BattleItemViewModelList,battleVideo,true);
        }
        /// <summary>
        /// Steps back one round, clamping at index 0, and replays that round from its snapshot in
        /// the same way as 播放下一回合; calling it from index 0 replays round one.
        /// </summary>
        public void 播放上一回合()
        {
            _videoNumber--;
            if (_videoNumber <= 0)
            {
                _videoNumber = 0;
            }
            if (战斗界面.Instance != null)
                战斗界面.Instance.Round = (short)(_videoNumber + 1);
            BattleRoundVideoInfo roundVideo = _battleVideoInfo.Records[_videoNumber];
            List<Dictionary<byte, object>> battleInfo = roundVideo.Snapshots;
            List<Dictionary<byte, object>> battleVideo = roundVideo.Videos;
            
            ParseSnapShot(battleInfo);
                        
            ResetAllModels();
            List<Dictionary<byte, object>> videos=battleVideo.Cast<Dictionary<byte, object>>().ToList();
            BattleGround.Play(BattleItemViewModelList,videos,true);
        }

        /// <summary>
        /// Set in Awake; if more than one BattleManager wakes, the last one overwrites it.
        /// </summary>
        public static BattleManager Instance;

        public Transform CombatUnitContainer;

        public ObjectId Id;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Registers this object as a binding source under its type name and subscribes to the main
        /// battle event. The subscription is removed only in OnDestroy, so events keep arriving
        /// while the component is disabled.
        /// </summary>
        public void Start()
        {
            BindingHelper.AddSource(GetType().Name, this);
            NetworkFactory.AddEventListener(EventCode.战斗, OnFightEvent);
            Debug.LogFormat("battle onstart");
        }

        private void OnDestroy()
        {
            NetworkFactory.RemoveEventListener(EventCode.战斗, OnFightEvent);
        }
        
        /// <summary>
        /// Dispatches on the event code. The battle-start case runs even with no active battle, and
        /// the battle-end case always calls BTEndBattle. The stage, full-attribute and action cases
        /// are dropped while IsBattleActive is false.
        /// </summary>
        private void OnFightEvent(EventData eventData)
        {
            Debug.LogFormat("OnFightEvent");
            eventData.TryReadDic(ParameterCode.事件码, out FightEventCode fightEventCode);
            switch (fightEventCode)
            {
                case FightEventCode.战斗开始:
                {
                    // The camp decides which side HeroCamp is, and so which seat and facing angle
                    // each unit gets. The watch flag selects 观战 instead of 实时战斗, and StartBattle
                    // refuses to watch while another battle type is set.
                    eventData.TryReadDic(ParameterCode.战斗阵营, out BattleCamp camp);
                    eventData.TryReadDic(ParameterCode.观战模式,out bool watch);
                    eventData.TryReadDic(ParameterCode.战斗单位列表, out IList battleUnitsDicList);
                    eventData.TryReadDic(ParameterCode.战斗录像, out IList videoBytesList);
                    Debug.LogFormat("*** 收到了 战斗开始 {0},{1}",  battleUnitsDicList?.Count, videoBytesList?.Count);
                    if(watch)
                        StartBattle(camp,ClientBattleType.观战);
                    else
                        StartBattle(camp,ClientBattleType.实时战斗);
                        
                    // Snapshots are applied after StartBattle because StartBattle clears Snapshots
                    // and the unit list.
                    ParseSnapShot(battleUnitsDicList);
                    ResetAllModels();

                    // A battle start may carry initial actions; when it carries none, only the
                    // snapshot is shown.
                    if (videoBytesList != null)
                    {
                        var startVideos = videoBytesList?.Cast<Dictionary<byte, object>>().ToList();
                        PlayVideo(startVideos);
                    }

                    break;
                }
                case FightEventCode.战斗结束:
                    BTEndBattle();
                    break;
                case FightEventCode.下阶段提示回合开始:
                    if (!IsBattleActive)
                        return;

                    BattleRoundStageEvent.Trigger(eventData.Parameters);
                    break;
                case FightEventCode.下阶段提示输入:
                    if (!IsBattleActive)
                        return;

                    BattleInputStageEvent.Trigger(eventData.Parameters);
                    break;
                case FightEventCode.全量战斗属性:
                {
                    if (!IsBattleActive)
                        return;

                    // This event carries the unit list under key 1 rather than under
                    // ParameterCode.战斗单位列表.
                    eventData.TryReadDic(1, out IList battleUnitsDicList);
                    Debug.LogFormat("*** 收到了 全量战斗单位");
                    ParseSnapShot(battleUnitsDicList);
                    ResetAllModels();
                    break;
                }
                case FightEventCode.战斗录像:
                    if (!IsBattleActive)
                        return;

                    Debug.LogFormat("*** 收到了战斗录像");
                    
                    // BattleVideoEvent listeners receive the raw parameters before the actions are
                    // parsed and played.
                    BattleVideoEvent.Trigger(eventData.Parameters);
                    
                    // 解析战斗录像
                    var videos = ((IList) eventData.Parameters[1]).Cast<Dictionary<byte, object>>().ToList();

                    PlayVideo(videos);
                    break;

            }
        }
        /// <summary>
        /// Shows the message over the unit whose BattleUnitId matches; if no unit matches, the
        /// message is dropped.
        /// </summary>
        private void OnMmo_战斗喊话(EventData response)
        {
            response.TryReadDic(ParameterCode.战斗单位Id, out BattleUnitId unitId);
            response.TryReadDic(ParameterCode.消息内容, out string msg);
            BattleItemViewModelList.FirstOrDefault(p => p.BattleUnitId == unitId)?.SayUserMessage(msg, Color.white);
        }       
        /// <summary>
        /// Replaces Snapshots with one deserialized snapshot per dictionary. Every element must be
        /// a Dictionary&lt;byte, object&gt;, or the foreach cast throws.
        /// </summary>
        private void ParseSnapShot(IList battleUnitsDicList)
        {
            Snapshots.Clear();
            foreach (Dictionary<byte, object> dictionary in battleUnitsDicList)
            {
                BattleClientUnitSnapshot battleClientUnitSnapshot = new BattleClientUnitSnapshot();
                NetworkDataContract<BattleClientUnitSnapshot>.Deserialize(dictionary, battleClientUnitSnapshot);
                Snapshots.Add(battleClientUnitSnapshot);
            }
        }

       /// <summary>
       /// Reconciles the view model list with Snapshots in two passes. The first pass removes view
       /// models whose seat appears in no snapshot, or whose bound object has moved away from the
       /// seat's original position. The second pass has AddBattleUnit create or update one view
       /// model per snapshot. When Snapshots is empty, every view model is removed.
       /// </summary>
       private void ResetAllModels()
        {
            List<CombatSeat> seats = new List<CombatSeat>();
            foreach (var snapshot in Snapshots)
            {
                CombatSeat seat = GetSeat(snapshot);
                seats.Add(seat);
            }
            
            // ToArray copies the list, so items can be removed from BattleItemViewModelList during
            // the loop.
            foreach (var viewModel in BattleItemViewModelList.ToArray())
            {
                if (!seats.Contains(viewModel.Seat))
                {
                    BattleItemViewModelList.Remove(viewModel);
                }
                else if (viewModel.Seat.OriginalPosition != viewModel.Binder.transform.position)
                {
                    // A unit that has moved off its seat is dropped here and rebuilt in the second
                    // pass, where the new view model is built at seat.OriginalPosition.
                    Debug.LogFormat("position is not same {0},{1},{2}",viewModel.MmoName,viewModel.Seat.OriginalPosition,viewModel.Binder.transform.position);
                    BattleItemViewModelList.Remove(viewModel);
                }
            }
            
            
            foreach (var snapshot in Snapshots)
            {
                CombatSeat seat = GetSeat(snapshot);
                AddBattleUnit(snapshot,seat);
            }
        }
        
        /// <summary>
        /// Finds a seat by screen side, Row and Order. HeroCamp units sit on the 友方 side and every
        /// other camp sits on the Enemy side. Returns null if BattlePosition has no matching seat.
        /// </summary>
        public CombatSeat GetSeat(BattleClientUnitSnapshot snapshot)
        {
            CombatSeat seat;
            if (snapshot.Id.Camp == HeroCamp)
            {
                seat = BattlePosition.Instance.Seats.FirstOrDefault(p =>
                    p.ScreenCamp == BattleScreenCamp.友方 && p.Row == snapshot.Id.Row && p.Order == snapshot.Id.Order);
            }

            else
            {
                seat = BattlePosition.Instance.Seats.FirstOrDefault(p =>
                    p.ScreenCamp == BattleScreenCamp.Enemy && p.Row == snapshot.Id.Row && p.Order == snapshot.Id.Order);
            }

            return seat;
        }
        
       //延迟移除战斗视图
        public void RemoveBattleUnit(BattleItemViewModel vm, float delay)
        {
            if (delay <= 0)
            {
                BattleItemViewModelList.Remove(vm);
                return;
            }

            StartCoroutine(DelayRemoveBattleUnit(vm, delay));
        }
        private IEnumerator DelayRemoveBattleUnit(BattleItemViewModel vm,float delay)
        {
            yield return new WaitForSeconds(delay);
            if (BattleItemViewModelList.Contains(vm))
            {
                BattleItemViewModelList.Remove(vm);
            }
        }
        
        /// <summary>
        /// Creates or updates the view model on one seat from one snapshot. seat.IsModelLoaded is
        /// false while this runs and set to true at the end. If the model id has no ModelObject
        /// entry, the method logs an error and returns, leaving the flag false and adding no unit.
        /// A view model already on the seat is reused only if its Meta id matches the snapshot's
        /// model; otherwise it is replaced.
        /// </summary>
        public void AddBattleUnit(BattleClientUnitSnapshot snapshot, CombatSeat seat)
        {
            seat.IsModelLoaded = false;//加载模型中
            ModelObject meta = MetaTable<ModelObject>.ItemList
                .FirstOrDefault(p => p.Id == snapshot.ModelTypeId);
            if (meta == null)
            {
                Debug.LogErrorFormat("未找到模型Meta: {0}", snapshot.ModelTypeId.ToString());
                return;
            }

            var vm = BattleItemViewModelList.FirstOrDefault(p => p.Seat == seat);//对应座位的Model已经存在
            
            //-------------是否需要移除---------------
            //----原有模型与该席位动态模型不一致-----
            if (vm != null && vm.Meta.Id != meta.Id)
            {
                BattleItemViewModelList.Remove(vm);
                vm = null;
            }
            
            if (vm == null)
            {
                vm = new BattleItemViewModel(snapshot.Id, meta.Id, snapshot.HpMax, snapshot.MpMax, seat.OriginalPosition,
                    (BottomEffectType) snapshot.BottomEffectType)
                {
                    MmoName = snapshot.Name,
                    Hp = snapshot.Hp,
                    Mp = snapshot.Mp,
                    Seat = seat,
                    Buffs = snapshot.Buffs,
                    TeleportPosition = seat.OriginalPosition,//瞬移回原位的点
                    Star=snapshot.Star,
                    Stage=snapshot.Stage,
                };
            }
            else
            {
                vm.MmoName = snapshot.Name;
                vm.Hp = snapshot.Hp;
                vm.Mp = snapshot.Mp;
                vm.Star = snapshot.Star;
                vm.Stage = snapshot.Stage;
                vm.Seat = seat;
                vm.Buffs = snapshot.Buffs;
                vm.TeleportPosition = seat.OriginalPosition;
                vm.ResetPosition();
            }

            // The name colour follows Stage: Stage 1 and Stage 2 each have their own colour, and
            // any other value keeps GameManager.颜色_0转.
            string nameColor = GameManager.颜色_0转;
            if (vm.Stage == 1)
                nameColor = GameManager.颜色_1转;
            else if (vm.Stage == 2)
                nameColor = GameManager.颜色_2转;
            Color color;
            ColorUtility.TryParseHtmlString(nameColor, out color);
            vm.NameColor = color;
            
            // Example: a HeroCamp unit whose model has a RotationFix of 10 gets an Angle of 315 +
            // 10 = 325 with the default rightAngle.
            if (snapshot.Id.Camp == HeroCamp)
            {
                vm.Angle = rightAngle + meta.RotationFix;
            }
            else
            {
                vm.Angle = leftAngle + meta.RotationFix;
            }

            // The Contains check covers the reuse path, where vm is already in the list, so that
            // view model is not added a second time.
            if (!BattleItemViewModelList.Contains(vm))
                BattleItemViewModelList.Add(vm);

            seat.IsModelLoaded = true;//模型载入完成
        }

        /// <summary>
        /// Ignored outside an active battle and for a null or empty action list. Before playing,
        /// the graph, if one is assigned, is moved to its 战斗状态 node.
        /// </summary>
        private void PlayVideo(List<Dictionary<byte, object>> videos)
        {
            if (!IsBattleActive)
                return;
            if (videos == null || videos.Count == 0)
                return;
            if (_Graph != null)
            {
                _Graph.GoToNodeByName("战斗状态");
            }
            Debug.LogFormat("... 播放录像 {0}", videos.Count);
            BattleGround.Play(BattleItemViewModelList,videos,false);

        }

        /// <summary>
        /// Checks the hits in array order and forwards the seat of the first hit that carries a
        /// BattleItemBinder to 战斗界面, then stops. Hits without a binder are skipped, and nothing
        /// here sorts the array by distance.
        /// </summary>
        public void OnClickTarget(RaycastHit[] targets)
        {
            if (Readonly)
            {
                return;
            }
            Debug.LogFormat("you clicked battle unit + " + targets.Length);
            foreach (var hit in targets)
            {
                var binder = hit.collider.gameObject.GetComponent<BattleItemBinder>();
                if (binder != null)
                {
                    Debug.LogFormat("你点击的席位是: {0},{1}",binder.ViewModel.Seat,binder.ViewModel.BattleUnitId);
                    if(战斗界面.Instance!=null)
                    {
                        战斗界面.Instance.OnClickTarget(binder.ViewModel.Seat);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Starts a recording-type battle for the 策略创作者 camp without loading any records or units.
        /// </summary>
        public void BTStartBattle()
        {
            StartBattle(BattleCamp.策略创作者, ClientBattleType.战斗录像);
        }
        /// <summary>
        /// Returns everything to the no-battle state. It restores the time scale and sets
        /// BattleType to 空闲. It clears Snapshots so that ResetAllModels removes every unit. It
        /// swaps the cameras back, stops BattleGround's coroutines, hides all battle maps and
        /// notifies the server. Afterwards IsBattleActive is false, so OnFightEvent drops any later
        /// stage and action events.
        /// </summary>
        public void BTEndBattle()
        {
            Time.timeScale = 1;   //战斗结束，时间恢复，避免操作员忘打开
            BattleType = ClientBattleType.空闲;
            Snapshots.Clear();
            ResetAllModels();
            BattleEndMessage.Trigger();
            MainCamera.enabled = true;
            BattleCamera.enabled = false;
            Doozy.Engine.GameEventMessage.SendEvent("战斗结束");
            BattleGround.Instance.StopAllCoroutines();
            IsBattleActive = false;
            BattleItemViewModelList.Clear();
    
            if(战斗界面.Instance!=null)
                战斗界面.Instance.BattleStarted = false;
            
            foreach (var go in BattleMapList)
            {
                go.SetActive(false);
            }
            DefaultBattleMap.SetActive(false);
            NetworkFactory.SendOperationEvent(OperationEventCode.CialloRecover);
        }
        /// <summary>
        /// These values are static, so other code reads the battle state through the class rather
        /// than through Instance. 空闲 means no client battle, and StartBattle requires it before a
        /// recording or a watched battle can start.
        /// </summary>
        public static ClientBattleType BattleType;
        public static BattleCamp HeroCamp;


        public List<GameObject> BattleMapList;
        public GameObject DefaultBattleMap;

        /// <summary>
        /// Refuses 空闲 as a target type, and refuses a recording or a watched battle while another
        /// battle type is set; 实时战斗 is accepted even over a running battle. On success it clears
        /// all units, switches to the battle camera, marks the battle active, records HeroCamp and
        /// tells the server that playback has begun.
        /// </summary>
        private void StartBattle(BattleCamp camp, ClientBattleType clientBattleType)
        {
            if (clientBattleType == ClientBattleType.空闲)
            {
                视图_冒泡消息.ShowMessage("有未结束的客户端战斗,非法操作");
                return;
            }
            
            //判断战斗冲突
            switch (clientBattleType)
            {
                case ClientBattleType.战斗录像:
                    if (BattleType != ClientBattleType.空闲)
                    {
                        视图_冒泡消息.ShowMessage("有未结束的客户端战斗,无法播放录像");
                        return;
                    }
                    break;
                case ClientBattleType.观战:
                    if (BattleType != ClientBattleType.空闲)
                    {
                        视图_冒泡消息.ShowMessage("有未结束的客户端战斗,无法观战");
                        return;
                    }
                    break;
            }
            
            
            BattleType  =   clientBattleType;
            
            if(战斗界面.Instance!=null)
                战斗界面.Instance.ClientBattleType = BattleType;


            Snapshots.Clear();
            // Snapshots has just been cleared, so this call removes every unit left from a
            // previous battle.
            ResetAllModels();
            BattleStartMessage.Trigger();
            MainCamera.enabled = false;
            BattleCamera.enabled = true;
            IsBattleActive = true;

            Doozy.Engine.GameEventMessage.SendEvent("战斗开始");
            HeroCamp = camp;
            Debug.LogFormat("共{0}个战斗单位", Snapshots.Count);
            NetworkFactory.SendOperation(OperationCode.开始播放战斗录像);

            // Shows the battle map named after the current map's Name plus "战斗地图" and hides the
            // others; for example, a current map named X activates the object named X战斗地图. If
            // MapManager is not ready or no name matches, DefaultBattleMap is shown instead.
            bool flag=false;
            //地图切换
            if (MapManager.IsReady)
            {
               
                foreach (var go in BattleMapList)
                {
                    string name = go.name;
                    if (MapManager.Meta!=null&&name == MapManager.Meta.Name + "战斗地图")
                    {
                        go.SetActive(true);
                        flag = true;
                    }
                    else
                    {
                        go.SetActive(false);
                    }
                }
            }
            
            //未找到对应的战斗地图
            if (!flag)
            {
                DefaultBattleMap.SetActive(true);
            }
        }
        /// <summary>
        /// StartBattle sets this to true and BTEndBattle sets it to false; OnFightEvent and
        /// PlayVideo check it.
        /// </summary>
        public static bool IsBattleActive;
        public ObservableList<BattleItemViewModel> BattleItemViewModelList { get; }
            = new ObservableList<BattleItemViewModel>();

        /// <summary>
        /// Holds the snapshots currently applied. ParseSnapShot replaces the contents and
        /// ResetAllModels reads them.
        /// </summary>
        public List<BattleClientUnitSnapshot> Snapshots = new List<BattleClientUnitSnapshot>();
        public Hope.Common.Model.BattleState State = new BattleState();

         public float DamageCooldown = 0.3f;
        protected float _lastDamageTakenAt = -10f;
        
         /// <summary>
         /// Filled by On战斗_战斗录像 with one entry per round.
         /// </summary>
         private BattleVideoInfo _battleVideoInfo;

        public GraphController _Graph;
        /// <summary>
        /// Index into _battleVideoInfo.Records of the round being shown; it is -1 before the first
        /// round.
        /// </summary>
        private int _videoNumber=-1;
        
    }
}
