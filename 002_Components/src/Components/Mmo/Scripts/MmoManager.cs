/*
 * Maintains the client's list of visible map units as observable view models, driven by network
 * sub-events and battle messages. Awake publishes the static Instance and registers every handler,
 * and OnDestroy unregisters the same set. Add events flow through BatchAddMmo, which creates or
 * refreshes the leader and each member, prunes monsters that left the team, and attaches members
 * as followers in order. Removals go through RemoveMmoInstance, which skips the hero's id. While a
 * battle is active, add and remove events change nothing, and battle start clears every unit
 * except the hero and its followers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.视图;
using Components.Battle.Scripts;
using Components.Mmo.Scripts;
using Components.Player.Scripts;
using Doozy.Engine;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MEC;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Components.Mmo.Scripts
{
    public class MmoManager : BindableMonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the most recently awakened manager is the one other code reaches.
        /// </summary>
        public static MmoManager Instance;

        CoroutineHandle _coroutineHandle;

        /// <summary>
        /// Order matters: CountDown shows bars for the first eligible entries, and AddInstanceMmo
        /// appends new units at the end.
        /// </summary>
        public ObservableList<MmoItemViewModel> MmoViewModelList { get; } = new ObservableList<MmoItemViewModel>();
        public ObservableList<MmoItemViewModel> NpcViewModelList { get; } = new ObservableList<MmoItemViewModel>();
        /// <summary>
        /// Static, so entries outlive this component and are shared by every manager instance.
        /// </summary>
        public readonly static Dictionary<MmoClientItem, MapObject> NpcList = new Dictionary<MmoClientItem, MapObject>();

        protected void Awake()
        {
            Instance = this;
            Message.AddListener<BattleStartMessage>(OnMMEvent);
            Message.AddListener<BattleEndMessage>(OnMMEvent);
            // Each registration here has a matching removal in OnDestroy; a new event code must be
            // added in both places.
            NetworkFactory.AddSubEventListener(SubEventCode.MmoFollowerAdd, Mmo_跟随者_添加);
            NetworkFactory.AddSubEventListener(SubEventCode.MmoFollowerRemove, Mmo_跟随者_删除);
            NetworkFactory.AddSubEventListener(SubEventCode.MmoInstanceAdd, Mmo_实例_添加);
            NetworkFactory.AddSubEventListener(SubEventCode.MmoInstanceRemove, Mmo_实例_删除);
            NetworkFactory.AddSubEventListener(SubEventCode.MmoMove, Mmo_实例_移动);
            NetworkFactory.AddSubEventListener(SubEventCode.MmoInstanceBattle, Mmo_显示战斗);
            NetworkFactory.AddSubEventListener(SubEventCode.MmoCustomRefresh, Mmo_外观刷新);
            NetworkFactory.AddSubEventListener(SubEventCode.MmoSay, Mmo_普通喊话);
            NetworkFactory.AddSubEventListener(SubEventCode.NpcList, OnNPC_列表);
        }

        /// <summary>
        /// 普通喊话
        /// </summary>
        void Mmo_普通喊话(EventData response)
        {
            // Key 1 carries the speaker id and key 2 the text; return values are ignored, so a
            // missing id leaves the default ObjectId, which normally matches no view model.
            GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
            GameUtils.TryReadDic(response.Parameters, 2, out string content);
            Debug.LogFormat("message is {0}", content);
            var vm = MmoViewModelList.FirstOrDefault(p => p.Id == id);
            // The binder test uses Unity's bool conversion, which is also false for a destroyed
            // binder.
            if (vm != null && vm.MyBinder) { vm.MyBinder.Say(content); }
        }

        void OnDestroy()
        {
            Message.RemoveListener<BattleStartMessage>(OnMMEvent);
            Message.RemoveListener<BattleEndMessage>(OnMMEvent);
            NetworkFactory.RemoveSubEventListener(SubEventCode.MmoFollowerAdd, Mmo_跟随者_添加);
            NetworkFactory.RemoveSubEventListener(SubEventCode.MmoFollowerRemove, Mmo_跟随者_删除);
            NetworkFactory.RemoveSubEventListener(SubEventCode.MmoInstanceAdd, Mmo_实例_添加);
            NetworkFactory.RemoveSubEventListener(SubEventCode.MmoInstanceRemove, Mmo_实例_删除);
            NetworkFactory.RemoveSubEventListener(SubEventCode.MmoMove, Mmo_实例_移动);
            NetworkFactory.RemoveSubEventListener(SubEventCode.MmoInstanceBattle, Mmo_显示战斗);
            NetworkFactory.RemoveSubEventListener(SubEventCode.MmoCustomRefresh, Mmo_外观刷新);
            NetworkFactory.RemoveSubEventListener(SubEventCode.MmoSay, Mmo_普通喊话);
            NetworkFactory.RemoveSubEventListener(SubEventCode.NpcList, OnNPC_列表);
            // Also stops the CountDown loop started in Start.
            StopAllCoroutines();
        }

        void OnNPC_列表(EventData response)
        {
            GameUtils.TryReadDic(response.Parameters, 1, out IList vectorList);
            // Every parameter key is treated as a map id, and keys with no matching map are
            // skipped; each value is cast to a list of MmoClientItem.
            foreach (var kv in response.Parameters)
            {
                var map = MetaTable<MapObject>.ItemList.FirstOrDefault(p => p.Id == kv.Key);
                if (map == null) { continue; }
                foreach (MmoClientItem item in (IList)kv.Value)
                {
                    // Dictionary.Add throws when the same item key arrives a second time.
                    NpcList.Add(item, map);
                }
            }
        }
        void Mmo_外观刷新(EventData response)
        {
            GameUtils.TryReadDic(response.Parameters, 1, out MmoClientItem mmo);
            Debug.LogFormat("Mmo_外观刷新 " + mmo.Name);
            var vm = MmoViewModelList.FirstOrDefault(p => p.Id == mmo.Id);
            if (vm != null)
            {
                vm.MmoTitle = mmo.Title;
                // A null or empty title hides the title; any other value shows it.
                if (string.IsNullOrEmpty(vm.MmoTitle)) { vm.ShowTitle = false; return; }
                vm.ShowTitle = true;
            }
        }

        void Mmo_显示战斗(EventData response)
        {
            GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
            // A missing result is only logged, and the default false is still assigned below.
            if (!GameUtils.TryReadDic(response.Parameters, 2, out bool result))
            {
                Debug.LogErrorFormat("result 参数错误");
            }
            var vm = MmoViewModelList.FirstOrDefault(p => p.Id == id);
            if (vm != null)
            {
                vm.IsInBattle = result;
            }
        }

        void Start()
        {
            BindingHelper.AddSource(GetType().Name, this);
            StartCoroutine(CountDown());
        }

        IEnumerator CountDown()
        {
            while (true)
            {
                yield return Timing.WaitForSeconds(1);
                var tmpCount = 0;
                // Iterates a snapshot, so list changes made while toggling binders cannot break
                // the loop.
                foreach (var tmpMmoItem in MmoViewModelList.ToArray())
                {
                    // Units without a binder, the hero, pets and summons are neither counted nor
                    // toggled.
                    if (!tmpMmoItem.MyBinder || tmpMmoItem.Id == HeroManager.Id || tmpMmoItem.MmoType == MmoTypeCode.Pet || tmpMmoItem.MmoType == MmoTypeCode.Summon) { continue; }
                    // The first MmoBar eligible units in list order are shown and the rest hidden;
                    // with MmoBar 3 and five eligible monsters, the first three are visible and
                    // the last two hidden.
                    if (tmpCount < 视图_系统设置.Instance.MmoBar)
                    {
                        tmpMmoItem.MyBinder.Visible(true);
                        ++tmpCount;
                        continue;
                    }
                    tmpMmoItem.MyBinder.Visible(false);
                }
            }
            // ReSharper disable once IteratorNeverReturns
        }

        void Mmo_实例_移动(EventData response)
        {
            GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
            GameUtils.TryReadDic(response.Parameters, 2, out Vector v);
            var vm = MmoViewModelList.FirstOrDefault(p => p.Id == id);
            // The hero's own position is never driven by these server move events.
            if (vm != null && vm.Id != HeroManager.Id)
            {
                vm.Destination = VectorConverter.VectorToVector2(v);
            }
        }

        void Mmo_实例_添加(EventData eventData)
        {
            Debug.LogFormat("********* Mmo_实例_添加");
            // Counted before validation, so rejected events and the hero's own events are
            // included.
            NetworkFactory.Instance.Real实例添加数++;
            if (!GameUtils.TryReadDic(eventData.Parameters, 1, out MmoClientItem leader))
            {
                Debug.LogFormat("not found leader");
                return;
            }
            // Events led by the hero are dropped here, though BatchAddMmo itself does not check
            // this.
            if (leader.Id == HeroManager.Id) { return; }
            BatchAddMmo(eventData.Parameters);
        }

        /// <summary>
        /// 这可能有个问题  3个人的队伍  1出队  然后1回队 这时候1看2本应该是主角 实际上是1 暂时是这么处理的
        /// 因为1出队 主角自动清除了   直到1回队  1才能看到主角  这样会比较好？
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public MmoItemViewModel BatchAddMmo(Dictionary<byte, object> data)
        {
            // Keys 1 to 4 (leader, member list, map id, target position) are required and any
            // missing one returns null; key 5, the team id, is optional and defaults to Empty.
            if (!GameUtils.TryReadDic(data, 1, out MmoClientItem leader))
            {
                Debug.LogFormat("not found leader");
                return null;
            }

            if (!GameUtils.TryReadDic(data, 2, out IList members))
            {
                Debug.LogFormat("not found member");
                return null;
            }

            if (!GameUtils.TryReadDic(data, 3, out byte mapId))
            {
                Debug.LogFormat("not found mapId");
                return null;
            }

            if (!GameUtils.TryReadDic(data, 4, out Vector targetPosition))
            {
                Debug.LogFormat("not found targetPosition");
                return null;
            }

            if (!GameUtils.TryReadDic(data, 5, out ObjectId teamId))
            {
                teamId = ObjectId.Empty;
            }
            Debug.LogFormat("添加/刷新地图单位({0}),带有{1}个跟随者,{2},{3}", leader.Name, members.Count, leader.IsInBattle, leader.IsTeamLeader);
            // Leader and member ids together; units in this list are kept by the pruning passes
            // below.
            List<ObjectId> memberList = new List<ObjectId> { leader.Id };
            memberList.AddRange(members.Cast<MmoClientItem>().Select(item => item.Id));
            // Checked after parsing, so during battle nothing is created or moved and null is
            // returned.
            if (BattleManager.IsBattleActive) { return null; }
            var map = MetaTable<MapObject>.ItemList.FirstOrDefault(p => p.Id == mapId);
            if (map == null) { return null; }
            var leaderVm = MmoViewModelList.FirstOrDefault(p => p.Id == leader.Id);
            if (leaderVm == null)
            {
                // AddInstanceMmo only creates the entry; Update below fills data and position for
                // both new and existing leaders.
                leaderVm = AddInstanceMmo(leader, map, VectorConverter.VectorToVector2(targetPosition), teamId);
            }
            leaderVm.Update(leader, map, VectorConverter.VectorToVector2(targetPosition), teamId);
            // The leader itself never follows anyone.
            leaderVm.DisableFollowUp();

            // Picks units with a non-empty TeamId equal to teamId; when teamId is Empty nothing
            // matches, so this pass does nothing.
            var followers = MmoViewModelList.Where(p => !(p.TeamId == ObjectId.Empty || p.TeamId != teamId)).ToList();
            foreach (var item in followers)
            {
                //线上卡顿的角色 就是这里了 这里有时候会删除路人的怪物
                //如果删除发生在 队长开始战斗时 就会有卡顿发生
                if (!memberList.Contains(item.Id) && item.MmoType == MmoTypeCode.Monster)
                {
                    RemoveMmoInstance(item.Id);
                    continue;
                }
                item.DisableFollowUp();
            }

            // Second pass catches units still pointing at this leader even when their TeamId
            // differs.
            var allFollowers = MmoViewModelList.Where(p => p.Leader == leaderVm).ToList();
            foreach (var item in allFollowers)
            {
                if (!memberList.Contains(item.Id) && item.MmoType == MmoTypeCode.Monster)
                {
                    RemoveMmoInstance(item.Id);
                    continue;
                }
                item.DisableFollowUp();
            }
            // Members follow in the order received, numbered from 1; three members get indices 1,
            // 2 and 3.
            byte followIndex = 1;
            foreach (MmoClientItem member in members)
            {
                var leaderVm2 = MmoViewModelList.FirstOrDefault(p => p.Id == member.Id);
                if (leaderVm2 == null)
                {
                    leaderVm2 = AddInstanceMmo(member, map, VectorConverter.VectorToVector2(targetPosition), teamId);
                }
                leaderVm2.Update(member, map, VectorConverter.VectorToVector2(targetPosition), teamId);
                // Called after Update so the follower starts with current data and the shared
                // target position.
                leaderVm2.StartFollowUp(leaderVm, followIndex);
                ++followIndex;
            }
            return leaderVm;
        }

        void Mmo_实例_删除(EventData eventData)
        {
            NetworkFactory.Instance.Real实例删除数++;
            // Key 1, the unit id, is required; key 2, the team id, is optional and defaults to
            // Empty.
            if (!GameUtils.TryReadDic(eventData.Parameters, 1, out ObjectId id))
            {
                return;
            }
            if (!GameUtils.TryReadDic(eventData.Parameters, 2, out ObjectId teamId))
            {
                teamId = ObjectId.Empty;
            }

            // The counter above has already been incremented even if the event is ignored here.
            if (BattleManager.IsBattleActive) { return; }
            var mmo = MmoViewModelList.FirstOrDefault(p => p.Id == id);
            if (mmo == null) { return; }
            RemoveMmoInstance(mmo.Id);
            // The leader is already out of the list, but its followers still hold the reference,
            // so they are found by Leader and matching team id and removed with it.
            var allFollowers = MmoViewModelList.Where(p => p.Leader == mmo && p.Leader != null && p.TeamId == teamId).ToList();
            foreach (var item in allFollowers)
            {
                RemoveMmoInstance(item.Id);
            }
        }

        public void RemoveMmoInstance(ObjectId id)
        {
            // The hero is never removed, whichever path asks for it.
            if (id == HeroManager.Id) { return; }
            var viewModel = MmoViewModelList.FirstOrDefault(p => p.Id == id);
            if (viewModel != null)
            {
                MmoViewModelList.Remove(viewModel);
            }
        }

        void Mmo_跟随者_删除(EventData response)
        {
            Debug.LogFormat("Mmo_删除跟随者");
            GameUtils.TryReadDic(response.Parameters, 1, out ObjectId leaderId);
            GameUtils.TryReadDic(response.Parameters, 2, out ObjectId followerId);
            MmoViewModelList.FirstOrDefault(p => p.Id == leaderId);
        }

        void Mmo_跟随者_添加(EventData response)
        {
            GameUtils.TryReadDic(response.Parameters, 1, out ObjectId leaderId);
            GameUtils.TryReadDic(response.Parameters, 2, out Dictionary<byte, object> dic);
            Debug.LogFormat("Mmo_添加跟随者");
        }

        void OnMMEvent(BattleStartMessage obj)
        {
            // Battle start removes every unit except the hero and the hero's followers, then hides
            // NPCs.
            ClearInstanceMmo();
            foreach (var item in NpcViewModelList.ToArray())
            {
                item.Hide();
            }
        }
        void OnMMEvent(BattleEndMessage obj)
        {
            // Only NPCs are shown again; units cleared at battle start come back only through
            // later add events.
            foreach (var item in NpcViewModelList.ToArray())
            {
                item.Show();
            }
        }
        public static void SetLayerRecursively(GameObject go, string layerName)
        {
            // Passing true includes inactive children, so the whole hierarchy gets the layer.
            foreach (var trans in go.GetComponentsInChildren<Transform>(true))
            {
                trans.gameObject.layer = LayerMask.NameToLayer(layerName);
            }
        }
        public void ClearInstanceMmo()
        {
            foreach (MmoItemViewModel viewModel in MmoViewModelList.ToArray())
            {
                // The hero and units led by the hero stay; all others go through
                // RemoveMmoInstance.
                if (viewModel == HeroManager.Instance.ViewModel) continue;
                if (viewModel.Leader == HeroManager.Instance.ViewModel) continue;
                RemoveMmoInstance(viewModel.Id);
            }
        }

        IEnumerator StartFollowUp(TeamMemberViewModel vm)
        {
            // Waits until the current frame has finished rendering before following starts.
            yield return new WaitForEndOfFrame();
            vm.StartFollowUp();
        }

        public MmoItemViewModel AddInstanceMmo(MmoClientItem clientItem, MapObject map, Vector3 targetPosition, ObjectId teamId)
        {
            // An existing entry is reused and only logged; a new one is appended, placing it last
            // in the CountDown order.
            var viewModel = MmoViewModelList.FirstOrDefault(p => p.Id == clientItem.Id);
            if (viewModel == null)
            {
                viewModel = new MmoItemViewModel(clientItem.Id);
                MmoViewModelList.Add(viewModel);
            }
            else
            {
                Debug.LogErrorFormat("更新已有mmo {0}", viewModel.MmoName);
            }

            viewModel.ViewModel = viewModel;
            return viewModel;
        }
    }
}
