/*
 * Holds the live display and movement state of one player, NPC or wild monster on the map. The id
 * constructor plus Update fill it from an MmoClientItem: model lookup, names, colours by type and
 * stage, team flags and a forced teleport position. The npcId constructor instead fills it from
 * NPC and model meta rows. Leader and FollowUpTarget are set together by StartFollowUp and cleared
 * together by DisableFollowUp. Hide, Show and StopMove act on the bound MmoItemBinder's GameObject
 * when one is attached and otherwise change only flags.
 */
using System.Linq;
using Components.Player.Scripts;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

namespace Assets.Scripts.视图
{
    /// <summary>
    /// 社交生物实时视图模型(玩家/npc/野怪)
    /// </summary>
    public class MmoItemViewModel:BindableObject
    {
        #region 模板数据
        public ObjectId Id;
        /// <summary>
        /// May be null; Hide, Show and StopMove check it and then skip the scene work.
        /// </summary>
        public Peppermint.DataBinding.MmoItemBinder MyBinder { get; set; }
        /// <summary>
        /// Only set by the npcId constructor; the ObjectId constructor leaves it 0.
        /// </summary>
        public int NpcId;
        public NpcObject NpcObject;
        public ModelObject Meta;
        /// <summary>
        /// NPC when built by the npcId constructor, otherwise copied from the client item in
        /// Update.
        /// </summary>
        public MmoTypeCode MmoType;
        public MapObject Map;
        public ObjectId TeamId;
        public MmoItemViewModel Leader; // 用于寻路算法,表明视图的负责人
        #endregion

        #region 属性定义
        private string _mmoName;
        public string MmoName
        {
            get { return _mmoName; }
            set { SetProperty(ref _mmoName, value); }
        }
        private string _mmoTitle;
        public string MmoTitle
        {
            get { return _mmoTitle; }
            set { SetProperty(ref _mmoTitle, value); }
        }
        private string _modelName;
        public string ModelName
        {
            get { return _modelName; }
            set { SetProperty(ref _modelName, value); }
        }

        private Color _nameColor;
        public Color NameColor
        {
            get { return _nameColor; }
            set { SetProperty(ref _nameColor, value); }
        }

        private Color _titleColor;
        public Color TitleColor
        {
            get { return _titleColor; }
            set { SetProperty(ref _titleColor, value); }
        }

        private string _sprite;
        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }

        private byte _star;
        public byte Star
        {
            get { return _star; }
            set { SetProperty(ref _star, value); }
        }
        private byte _stage;
        public byte Stage
        {
            get { return _stage; }
            set { SetProperty(ref _stage, value); }
        }

        /// <summary>
        /// Set and cleared together with Leader; null means no follow is active.
        /// </summary>
        private MmoItemViewModelFollower _followUpTarget;
        public MmoItemViewModelFollower FollowUpTarget
        {
            get { return _followUpTarget; }
            set { SetProperty(ref _followUpTarget, value); }
        }

        private Vector3 _teleportPosition;
        /// <summary>
        /// MoveToPosition跳点
        /// </summary>
        public Vector3 TeleportPosition
        {
            get { return _teleportPosition; }
            // Unlike the other setters, this passes bForcedNotify, so each Update asks for a
            // notification with the position even when it equals the stored one.
            set { SetProperty(ref _teleportPosition, value,bForcedNotify:true); }
        }

        private Vector3 _destination;
        public Vector3 Destination
        {
            get { return _destination; }
            set
            {
                // Zeroing the field first makes SetProperty compare the new value against zero
                // instead of the last destination. Sending the same non-zero destination again is
                // therefore still seen as a change, while a zero destination matches the reset
                // value.
                _destination = Vector3.zero;
                SetProperty(ref _destination, value);
            }
        }

        private bool _showTitle;
        public bool ShowTitle
        {
            get { return _showTitle; }
            set { SetProperty(ref _showTitle, value); }
        }
        private bool _showName;
        public bool ShowName
        {
            get { return _showName; }
            set { SetProperty(ref _showName, value); }
        }

        private bool _isLeader;
        public bool IsLeader
        {
            get { return _isLeader; }
            set { SetProperty(ref _isLeader, value); }
        }

        private bool _isInBattle;
        public bool IsInBattle
        {
            get { return _isInBattle; }
            set { SetProperty(ref _isInBattle, value); }
        }

        private MmoItemViewModel _viewModel;
        public MmoItemViewModel ViewModel
        {
            get { return _viewModel; }
            set { SetProperty(ref _viewModel, value); }
        }

        private bool _hideAll;
        public bool HideAll
        {
            get { return _hideAll; }
            set { SetProperty(ref _hideAll, value); }
        }
        /// <summary>
        /// Sets the flag and disables every Canvas that GetComponentsInChildren finds under the
        /// binder, which by default skips inactive child objects; Show reverses both steps.
        /// </summary>
        public void Hide()
        {
            HideAll = true;
            if (MyBinder != null)
            {
                var canvas = MyBinder.transform.GetComponentsInChildren<Canvas>();
                foreach(var c in canvas)
                {
                    c.enabled = false;
                }
            }
        }
        public void Show()
        {
            HideAll = false;
            if(MyBinder != null)
            {
                var canvas = MyBinder.transform.GetComponentsInChildren<Canvas>();
                foreach(var c in canvas)
                {
                    c.enabled = true;
                }
            }
        }

        private ICommand _onReachedTargetCommand;
        public ICommand OnReachedTargetCommand
        {
            get { return _onReachedTargetCommand; }
            set { SetProperty(ref _onReachedTargetCommand, value); }
        }
        #endregion

        public MmoItemViewModel(ObjectId id)
        {
            Id = id;
        }

        public void Update(MmoClientItem clientItem, MapObject map, Vector3 position, ObjectId teamId)
        {
            // The model lookup comes first: when no ModelObject matches, it logs and returns
            // before any name, position, map or team value is written.
            Meta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == clientItem.ModelTypeId);
            if (Meta == null)
            {
                Debug.LogErrorFormat("not found model for MmoItemViewModel {0}", clientItem.Name);
                return;
            }

            ShowName = true;
            MmoName = clientItem.Name;
            ModelName = Meta.Name;
            Sprite = Meta.IconPrefab;
            MmoTitle = clientItem.Title;

            // Written on every successful Update through the forced-notify setter.
            TeleportPosition = position;
            
            Map = map;
            MmoType = clientItem.MmoType;
            
            IsLeader = clientItem.IsTeamLeader;
            IsInBattle = clientItem.IsInBattle;
            TeamId = teamId;

            Star = clientItem.Star;
            Stage = clientItem.Stage;

            MmoTitle = clientItem.Title;
            // A null or empty title hides the title; any other text shows it.
            if (!string.IsNullOrEmpty(MmoTitle))
            {
                ShowTitle = true;
            }
            else
            {
                ShowTitle = false;
            }

            // Players get a name colour by stage. Stage 1 uses 颜色_1转, Stage 2 uses 颜色_2转, and any
            // other value, such as 0 or 3, keeps 颜色_0转. The title always uses #DAFF00.
            if(MmoType == MmoTypeCode.玩家)
            {
                var nameStr = GameManager.颜色_0转;
                if (Stage == 1)
                    nameStr = GameManager.颜色_1转;
                else if (Stage == 2)
                    nameStr = GameManager.颜色_2转;

                Color nameProColor;
                ColorUtility.TryParseHtmlString(nameStr, out nameProColor);

                Color tileNamaColor;
                ColorUtility.TryParseHtmlString("#DAFF00", out tileNamaColor);

                NameColor = nameProColor;
                TitleColor = tileNamaColor;
            }
            else
            {
                Color redColor;
                ColorUtility.TryParseHtmlString("#FF0000", out redColor);

                Color nameColor;
                ColorUtility.TryParseHtmlString("#DAFF00", out nameColor);

                // For NPCs and monsters without a title, the name takes #DAFF00 and TitleColor is
                // left unchanged. With a title, the name turns #FF0000 and the title takes
                // #DAFF00.
                if (string.IsNullOrEmpty(MmoTitle))
                {
                    NameColor = nameColor;
                }
                else
                {
                    NameColor = redColor;
                    TitleColor = nameColor;
                }
            }
        }

        /// <summary>
        /// 增加的NPC逻辑(专门用在NPC/野怪)
        /// </summary>
        /// <param name="npcId"></param>
        /// <param name="modelTypeId"></param>
        public MmoItemViewModel(int npcId, int modelTypeId)
        {
            // Id is not set here, so it keeps the default ObjectId.
            NpcId = npcId;
            Meta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == modelTypeId);
            // Missing model or NPC rows are only logged. Construction still finishes with MmoType
            // set to NPC and the missing reference left null.
            if (Meta == null)
            {
                Debug.LogErrorFormat("npc模型不存在 {0},{1}",npcId,modelTypeId);
            }
            else
            {
                ModelName = Meta.Name;
                Sprite = Meta.IconPrefab;
            }
            MmoType = MmoTypeCode.NPC;
            
            NpcObject = MetaTable<NpcObject>.ItemList.FirstOrDefault(p => p.Id == npcId);
            if (NpcObject == null)
            {
                Debug.LogErrorFormat("npc meta 不存在 {0}", npcId);
            }
        }
        

        public void StartFollowUp(MmoItemViewModel vm,byte order)
        {
            // Following itself is refused, leaving Leader and FollowUpTarget as they were.
            if (vm == this)
                return;
            
            Leader = vm;
            // A new follower object replaces any earlier one and carries the leader and the order
            // byte.
            FollowUpTarget = new MmoItemViewModelFollower(vm,order);
        }
        public void StopMove()
        {
            // 将寻路静止用来让 速度为0 不然下次出发不方便
            if(MyBinder != null)
            {
                var comp = MyBinder.GetComponent<MmoPath>();
                // Does nothing when the binder has no MmoPath component.
                if(comp != null)
                {
                    comp.StopMove();
                }
            }
        }
        /// <summary>
        /// Clears both follow references together, undoing StartFollowUp.
        /// </summary>
        public void DisableFollowUp()
        {
           Leader = null;
           FollowUpTarget = null;
        }
    }
}
