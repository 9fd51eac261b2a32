/*
 * Backs the data-bound player panel. Awake publishes the component as the static Instance and
 * subscribes to database update events. Start creates an empty PlayerEntity, wires the commands
 * and registers the component as a binding source under its class name. Each PlayerEntity update
 * replaces Model and refreshes the base info, the attributes and experience bar, the gain list and
 * the spell list, in that order. The nested view models raise change notifications through
 * SetProperty. AttributeViewModel.SetupModel reaches back through Instance to fill the experience
 * image, so Awake must have run before any update.
 */
using System.Linq;
using DG.Tweening;
using Doozy.Engine;
using Doozy.Engine.UI;
using Hope.Client;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

namespace Components.Player.Scripts
{
    public class PlayerViewModel : BindableMonoBehaviour
    {
        /// <summary>
        /// Cleared and rebuilt from Model.Gains on every player update.
        /// </summary>
        public ObservableList<GainItemViewModel> GainItemViewModelList { get; } = new ObservableList<GainItemViewModel>();
        /// <summary>
        /// UpdateSpellList empties this list on every player update.
        /// </summary>
        public ObservableList<SpellViewModel> SpellViewModelList { get; } = new ObservableList<SpellViewModel>();

        /// <summary>
        /// Assigned in Awake, so the instance that wakes last is the one kept.
        /// AttributeViewModel.SetupModel reads it.
        /// </summary>
        public static PlayerViewModel Instance;
        public AttributeViewModel AttributeDataContext { get; set; } = new AttributeViewModel();
        public PlayerBaseInfoViewModel PlayerBaseInfoDataContext { get; set; } = new PlayerBaseInfoViewModel();
        /// <summary>
        /// Replaced wholesale by the entity from each PlayerEntity update.
        /// </summary>
        public PlayerEntity Model { get; set; }
        public SpellDetailViewModel SpellDetail { get; private set; }
        public class AttributeViewModel : BindableObject
        {
            private ICommand _allocateFreePointCommand;
            private int _hpCache;
            private int _mpCache;
            private float _expBar;
            private long _expValue;
            private long _expMaxValue;
            private int _freePoint;
            private int _defense;
            public void SetupModel(PlayerEntity player)
            {
                // Looks up the row for the next level and takes the max for the player's stage. When
                // none exists, the max is pinned to a huge value so the bar stays near empty instead
                // of dividing by zero.
                var ep = MetaTable<ExpMatrixObject>.ItemList.FirstOrDefault(p => p.Level == player.Level + 1);
                if (ep == null)
                {
                    ExpMaxValue = 9999999999999999;
                }
                else
                {
                    // Takes the max for the player's stage, so player.Stage must be a valid index
                    // into CharacterStage.
                    ExpMaxValue = ep.CharacterStage[player.Stage];
                }
                ExpValue = player.Exp;
                // For example, 250 / 1000 gives a fill of 0.25.
                ExpBar = ExpValue / (float)ExpMaxValue;
                // Writes the Image directly instead of through a binding.
                PlayerViewModel.Instance.ExpBarImage.fillAmount = ExpBar;

                AttributeItemHp.CurrentValue = player.Attribute.Hp;
                AttributeItemHp.MaxValue = player.Attribute.HpMax;
                AttributeItemMp.CurrentValue = player.Attribute.Mp;
                AttributeItemMp.MaxValue = player.Attribute.MpMax;
                // For Ap and Sp the current value is written as the max too, so those items always
                // read as full.
                AttributeItemAp.CurrentValue = player.Attribute.Ap;
                AttributeItemAp.MaxValue = player.Attribute.Ap;
                AttributeItemSp.CurrentValue = player.Attribute.Sp;
                AttributeItemSp.MaxValue = player.Attribute.Sp;
            }

            /// <summary>
            /// Set in Start to open the point-allocation page.
            /// </summary>
            public ICommand AllocateFreePointCommand
            {
                get => _allocateFreePointCommand;
                set => SetProperty(ref _allocateFreePointCommand, value);
            }

            /// <summary>
            /// Like every property here, it is written through SetProperty so bound views are
            /// notified.
            /// </summary>
            public int HpCache
            {
                get => _hpCache;
                set => SetProperty(ref _hpCache, value);
            }

            public int MpCache
            {
                get => _mpCache;
                set => SetProperty(ref _mpCache, value);
            }

            public float ExpBar
            {
                get => _expBar;
                set => SetProperty(ref _expBar, value);
            }

            public long ExpValue
            {
                get => _expValue;
                set => SetProperty(ref _expValue, value);
            }
            public long ExpMaxValue
            {
                get => _expMaxValue;
                set => SetProperty(ref _expMaxValue, value);
            }

            public int FreePoint
            {
                get => _freePoint;
                set => SetProperty(ref _freePoint, value);
            }

            public int Defense
            {
                get => _defense;
                set => SetProperty(ref _defense, value);
            }

            public AttributeItemViewModel AttributeItemHp
            {
                get => _attributeItemHp;
                set => SetProperty(ref _attributeItemHp, value);
            }

            public AttributeItemViewModel AttributeItemMp
            {
                get => _attributeItemMp;
                set => SetProperty(ref _attributeItemMp, value);
            }

            public AttributeItemViewModel AttributeItemAp
            {
                get => _attributeItemAp;
                set => SetProperty(ref _attributeItemAp, value);
            }

            public AttributeItemViewModel AttributeItemSp
            {
                get => _attributeItemSp;
                set => SetProperty(ref _attributeItemSp, value);
            }

            /// <summary>
            /// Created once. SetupModel changes their fields instead of replacing them, so views
            /// bound to these items stay attached.
            /// </summary>
            private AttributeItemViewModel _attributeItemHp = new AttributeItemViewModel();
            private AttributeItemViewModel _attributeItemMp = new AttributeItemViewModel();
            private AttributeItemViewModel _attributeItemAp = new AttributeItemViewModel();
            private AttributeItemViewModel _attributeItemSp = new AttributeItemViewModel();
        }
        /// <summary>
        /// One row of the attribute panel. SetupModel writes only CurrentValue and MaxValue.
        /// </summary>
        public class AttributeItemViewModel : BindableObject
        {
            public int CurrentValue
            {
                get => _currentValue;
                set => SetProperty(ref _currentValue, value);
            }

            public int MaxValue
            {
                get => _maxValue;
                set => SetProperty(ref _maxValue, value);
            }

            public int TotalPoint
            {
                get => _totalPoint;
                set => SetProperty(ref _totalPoint, value);
            }

            public int NativePoint
            {
                get => _nativePoint;
                set => SetProperty(ref _nativePoint, value);
            }

            public int EquipmentPoint
            {
                get => _equipmentPoint;
                set => SetProperty(ref _equipmentPoint, value);
            }

            private int _currentValue;
            private int _maxValue;
            private int _totalPoint;
            private int _nativePoint;
            private int _equipmentPoint;
        }
        public class PlayerBaseInfoViewModel : BindableObject
        {
            private RenderTexture _rawTexture;
            private int _level;
            private int _stage;
            private string _race;
            private string _name;

            private string _bodySprite;

            /// <summary>
            /// If no character row matches CharacterType, Race and BodySprite keep their previous
            /// values.
            /// </summary>
            public void SetupModel(PlayerEntity player)
            {
                Level = player.Level;
                Name = player.Name;
                var character = MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == player.CharacterType);
                if (character != null)
                {
                    Race = character.Race.ToString();
                    var model = character.ModelMeta;
                    BodySprite = model.BodySprite;
                }

                if (player.Level != Level)
                {
                    Level = player.Level;
                }
            }

            public RenderTexture RawTexture
            {
                get => _rawTexture;
                set => SetProperty(ref _rawTexture, value);
            }

            public int Level
            {
                get => _level;
                set => SetProperty(ref _level, value);
            }

            public int Stage
            {
                get => _stage;
                set => SetProperty(ref _stage, value);
            }

            public string Race
            {
                get => _race;
                set => SetProperty(ref _race, value);
            }

            public string Name
            {
                get => _name;
                set => SetProperty(ref _name, value);
            }

            public string BodySprite
            {
                get => _bodySprite;
                set => SetProperty(ref _bodySprite, value);
            }

        }
        /// <summary>
        /// Not bindable, so changing Name or Value later raises no notification. UpdateGainList
        /// rebuilds the list instead.
        /// </summary>
        public class GainItemViewModel
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public GainItemViewModel(string name, string value)
            {
                Name = name;
                Value = value;
            }
        }
        public class SpellViewModel : BindableObject
        {
            private bool _selected;
            private ICommand _clickCommand;

            public bool Selected
            {
                get => _selected;
                set => SetProperty(ref _selected, value);
            }

            public ICommand ClickCommand
            {
                get => _clickCommand;
                set => SetProperty(ref _clickCommand, value);
            }

        }
        /// <summary>
        /// State of the selected-spell detail. Start wires its ClickCommand to OnPickUpSpell.
        /// </summary>
        public class SpellDetailViewModel : BindableObject
        {
            private string _content;
            private bool _selected;
            private int _money;
            private ICommand _clickCommand;

            public string Content
            {
                get => _content;
                set => SetProperty(ref _content, value);
            }

            public bool Selected
            {
                get => _selected;
                set => SetProperty(ref _selected, value);
            }

            public ICommand ClickCommand
            {
                get => _clickCommand;
                set => SetProperty(ref _clickCommand, value);
            }

            public int Money
            {
                get => _money;
                set => SetProperty(ref _money, value);
            }
        }

        public FreePointAllocationEditor PointEditor;
        /// <summary>
        /// Used by SetupEditor to open the allocation page by its name.
        /// </summary>
        public PanelTab Panel;
        public UIView _view;
        public Image ExpBarImage;
        public byte LevelUpEffectId;

        /// <summary>
        /// Instance is set here so it is available before any Start or database event. The
        /// listeners added here are removed in OnDestroy.
        /// </summary>
        void Awake()
        {
            Message.AddListener<DBUpdateEvent>(OnDbUpdated);
            Instance = this;
            _view.ShowBehavior.OnFinished.Event.AddListener(OnViewShow);
            _view.HideBehavior.OnFinished.Event.AddListener(OnViewHide);
        }

        /// <summary>
        /// Model is an empty PlayerEntity until the first database update. The source is registered
        /// only after the commands exist, so bindings can see them.
        /// </summary>
        void Start()
        {
            Model = new PlayerEntity();
            SpellDetail = new SpellDetailViewModel();
            SpellDetail.ClickCommand = new DelegateCommand(OnPickUpSpell);
            AttributeDataContext.AllocateFreePointCommand = new DelegateCommand(SetupEditor);
            BindingHelper.AddSource(nameof(PlayerViewModel), this);
        }


        /// <summary>
        /// RemoveAllListeners drops every subscriber on the view's show and hide events, not only
        /// the two added in Awake.
        /// </summary>
        void OnDestroy()
        {
            Message.RemoveListener<DBUpdateEvent>(OnDbUpdated);
            _view.ShowBehavior.OnFinished.Event.RemoveAllListeners();
            _view.HideBehavior.OnFinished.Event.RemoveAllListeners();
        }

        void OnViewShow()
        {

        }

        void OnViewHide()
        {

        }

        void SetupEditor()
        {
            Panel.OpenPageByName("加点");
        }

        /// <summary>
        /// The base info comes first, then the attributes, which also fill the experience image,
        /// then the gains and the spells.
        /// </summary>
        private void UpdatePlayer()
        {
            PlayerBaseInfoDataContext.SetupModel(Model);
            AttributeDataContext.SetupModel(Model);
            UpdateGainList();
            UpdateSpellList();
        }

        void OnEnable()
        {

        }

        void OnDisable()
        {

        }

        /// <summary>
        /// Updates for other tables are ignored. For PlayerEntity, Item is cast directly to that
        /// type.
        /// </summary>
        void OnDbUpdated(DBUpdateEvent obj)
        {
            if (obj.EntityType == TableTypeCode.PlayerEntity)
            {
                var player = (PlayerEntity)obj.Item;
                Model = player;
                UpdatePlayer();
            }
        }


        public void TestUpdate()
        {
        }

        /// <summary>
        /// Each gain's display label is its Id. A gain whose show type is the percentage type gets
        /// a "%" suffix, so a value of 15 shows as "15%".
        /// </summary>
        private void UpdateGainList()
        {
            GainItemViewModelList.Clear();
            foreach (var item in Model.Gains)
            {
                var meta = MetaTable<Hope.Common.Meta.Model.GainObject>.ItemList.FirstOrDefault(p=>p.Id == item.Id);
                if (meta.ShowType == "百分比")
                {
                    GainItemViewModelList.Add(new GainItemViewModel(item.Id.ToString(), item.V.ToString()+ "%"));
                }
                else
                {
                    GainItemViewModelList.Add(new GainItemViewModel(item.Id.ToString(), item.V.ToString()));
                }
            }
        }

        private void UpdateSpellList()
        {
            SpellViewModelList.Clear();
        }

        /// <summary>
        /// All items are deselected first. Setting the clicked item afterward keeps it as the only
        /// selected one.
        /// </summary>
        void OnClickSpell(SpellViewModel svm)
        {
            foreach (var item in SpellViewModelList)
            {
                item.Selected = false;
            }

            SpellDetail.Selected = true;
            svm.Selected = true;
        }

        void OnPickUpSpell()
        {
            
        }
        
    }
}
