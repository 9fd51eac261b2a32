/*
 * Bindable state for one combat unit. It holds health and mana bar ratios derived from Hp and Mp,
 * status flags rebuilt from a buff dictionary, base-effect flags, names, and three lists of
 * floating text messages. The constructor resolves the model meta and the max values.
 * SetModelReady later attaches the binder and the character model, which SwitchIdle, PlayAttack
 * and ResetPosition depend on. Each message item removes itself from its list when its
 * OnAnimationFinished callback is invoked.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Animancer;
using Hope.Common;
using Hope.Common.Model;
using DG.Tweening;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MoreMountains.Feedbacks;
using Peppermint.DataBinding;
using Unity.Collections.LowLevel.Unsafe;

namespace Assets.Scripts.视图
{
    public class BattleItemViewModel : BindableObject
    {
        /// <summary>
        /// ModelObject looked up by modelTypeId in the constructor. It stays null when no entry
        /// matches; an error is then logged and ModelName is left unset.
        /// </summary>
        public ModelObject Meta;

        public BattleUnitId BattleUnitId;
        
        int hp;
        /// <summary>
        /// The setter does not use SetProperty, so only HpBar raises a change, and the ratio is not
        /// clamped. Hp 30 with HpMax 120 gives 0.25, and Hp 150 gives 1.25. With HpMax 0, the float
        /// division yields infinity or NaN instead of throwing.
        /// </summary>
        public int Hp
        {
            get => hp;
            set
            {
                hp = value;
                HpBar = (float)Hp / (float)HpMax;
            }
        }

        int mp;
        /// <summary>
        /// Follows the same rule as Hp: MpBar becomes Mp / MpMax, so 45 of 60 gives 0.75, and Mp
        /// itself raises no change.
        /// </summary>
        public int Mp
        {
            get => mp;
            set
            {
                mp = value;
                MpBar = (float)Mp / (float)MpMax;
            }
        }

        /// <summary>
        /// Assigning a dictionary rebuilds all nine status flags. Every flag is cleared first, so a
        /// buff absent from the new dictionary switches off. Then each key that casts to a listed
        /// BattleBuffType sets its flag; the byte values are ignored, and keys without a case set
        /// nothing. Keys for 灼烧 and 眩晕, for example, leave only those two true. The value must not
        /// be null, because the loop enumerates it.
        /// </summary>
        public Dictionary<byte, byte> Buffs
        {
            get => buffs;
            set
            {
                buffs = value;

                眩晕 = false;
                加攻 = false;
                加防 = false;
                灼烧 = false;
                加速 = false;
                流血 = false;
                减速 = false;
                魅惑 = false;
                破防 = false;
                foreach (var buff in buffs)
                {
                    var type = (BattleBuffType)buff.Key;
                    switch (type)
                    {
                        case BattleBuffType.灼烧:
                            灼烧 = true;
                            break;
                        case BattleBuffType.攻击正增益:
                            加攻 = true;
                            break;
                        case BattleBuffType.防御正增益:
                            加防 = true;
                            break;
                        case BattleBuffType.眩晕:
                            Debug.LogFormat("----{0}被眩晕了",MmoName);
                            眩晕 = true;
                            break;
                        case BattleBuffType.速度增加:
                            加速 = true;
                            break;
                        case BattleBuffType.流血:
                            流血 = true;
                            break;
                        case BattleBuffType.速度下降:
                            减速 = true;
                            break;
                        case BattleBuffType.魅惑:
                            魅惑 = true;
                            break;
                        case BattleBuffType.破防:
                            破防 = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Divisor used by the Hp setter; the constructor assigns it before any Hp is set.
        /// </summary>
        public int HpMax;

        /// <summary>
        /// Filled by SetModelReady from the model's transform.position, which is a world-space
        /// value despite the field name.
        /// </summary>
        public Vector3 LocalOriginalPosition;
        
        public Vector3 LocalPosition;
        public int MpMax;
        float _angle;

        public CombatSeat Seat;

        public float Angle
        {
            get
            {
                return _angle;
            }
            set
            {
                SetProperty(ref _angle, value);
            }
        }

        public CharacterModel Model;

        /// <summary>
        /// Does nothing until SetModelReady has supplied Model.
        /// </summary>
        public void SwitchIdle()
        {
            if (Model != null)
            {
                Model.SwitchIdle();
            }
        }

        /// <summary>
        /// SetModelReady must have run first. Unlike SwitchIdle, this uses Model without a null
        /// check and returns the Animancer state the model reports.
        /// </summary>
        public AnimancerState PlayAttack()
        {
            return Model.PlayAttack();
        }

        public void 暴击()
        {
        }

        public GameObject TmpEffect = null;

        /// <summary>
        /// Position passed to the constructor; ResetPosition moves the binder back to it.
        /// </summary>
        Vector3 _originalPosition;
        
        #region 消息管理

        public Text MessageText { get; set; } = null;
        /// <summary>
        /// Each of the three lists holds floating text items that stay until their finish callback
        /// removes them.
        /// </summary>
        public ObservableList<HeaderMessageTextItemViewModel> HeaderMessageList { get; set; } = new ObservableList<HeaderMessageTextItemViewModel>();
        public ObservableList<HeaderMessageTextItemViewModel> BodyMessageList { get; set; } = new ObservableList<HeaderMessageTextItemViewModel>();
        public ObservableList<HeaderMessageTextItemViewModel> UserMessageList { get; set; } = new ObservableList<HeaderMessageTextItemViewModel>();


        /// <summary>
        /// Builds the item's dictionary with key 1 for the text, key 2 for the display style and
        /// key 3 for the color. It then wires the finish callback so the item removes itself from
        /// HeaderMessageList. The other two Say methods differ only in style (轻度缩放, 普通喊话) and in
        /// the target list.
        /// </summary>
        public void SayHeaderMessage(string message, Color color)
        {
            Dictionary<byte, object> dic = new Dictionary<byte, object>()
            {
                { 1, message },
                { 2, ClientMessageStyle.重度缩放 },
                { 3, color },
            };
            var item = new HeaderMessageTextItemViewModel(dic);
            item.OnAnimationFinished = OnHeaderAnimationFinished;
            HeaderMessageList.Add(item);
        }

        public void SayBodyMessage(string message, Color color)
        {
            Dictionary<byte, object> dic = new Dictionary<byte, object>()
            {
                { 1, message },
                { 2, ClientMessageStyle.轻度缩放 },
                { 3, color },
            };
            var item = new HeaderMessageTextItemViewModel(dic);
            item.OnAnimationFinished = OnBodyAnimationFinished;
            BodyMessageList.Add(item);
        }

        public void SayUserMessage(string message, Color color)
        {
            Dictionary<byte, object> dic = new Dictionary<byte, object>()
            {
                { 1, message },
                { 2, ClientMessageStyle.普通喊话 },
                { 3, color },
            };
            var item = new HeaderMessageTextItemViewModel(dic);
            item.OnAnimationFinished = OnUserAnimationFinished;
            UserMessageList.Add(item);
        }

        /// <summary>
        /// Receives the finished item and removes it only from the list whose Say method created
        /// it.
        /// </summary>
        void OnHeaderAnimationFinished(HeaderMessageTextItemViewModel vm)
        {
            HeaderMessageList.Remove(vm);
        }

        void OnBodyAnimationFinished(HeaderMessageTextItemViewModel vm)
        {
            BodyMessageList.Remove(vm);
        }

        void OnUserAnimationFinished(HeaderMessageTextItemViewModel vm)
        {
            UserMessageList.Remove(vm);
        }

        #endregion

        /// <summary>
        /// Starts both bars full at 1.0, while Hp and Mp stay 0 until they are assigned. Both base
        /// flags are cleared and at most one is set: 神将 sets 神将底座, 仙将 sets 仙将底座, and any other
        /// BottomEffectType leaves both false.
        /// </summary>
        public BattleItemViewModel(BattleUnitId id,int modelTypeId, int hpMax, int mpMax, Vector3 originalPosition,BottomEffectType bottomEffectType)
        {
            this.BattleUnitId = id;
            _originalPosition = originalPosition;
            
            this.Meta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p=>p.Id == modelTypeId);
            if (Meta == null)
            {
                Debug.LogErrorFormat("mmo模型不存在 {0},{1}",id, modelTypeId);
            }
            else
            {
                ModelName = Meta.Name;    
            }
            
            this.HpMax = hpMax;
            this.MpMax = mpMax;
            HpBar = 1.0f;
            MpBar = 1.0f;
            ShowHpBar = true;
            ShowMpBar = true;
            神将底座 = false;
            仙将底座 = false;
            if (bottomEffectType == BottomEffectType.神将)
            {
                神将底座 = true;
            }else if (bottomEffectType == BottomEffectType.仙将)
            {
                仙将底座 = true;
            }
        }

        /// <summary>
        /// Writes the constructor's position to the binder's world position. Binder is null until
        /// SetModelReady has run.
        /// </summary>
        public void ResetPosition()
        {
            this.Binder.transform.position = _originalPosition;
        }

        string _mmoName;

        public string MmoName
        {
            get
            {
                return _mmoName;
            }
            set
            {
                SetProperty(ref _mmoName, value);
            }
        }
        Color _nameColor;

        public Color NameColor
        {
            get
            {
                return _nameColor;
            }
            set
            {
                SetProperty(ref _nameColor, value);
            }
        }

        bool _神将底座;

        public bool 神将底座
        {
            get
            {
                return _神将底座;
            }
            set
            {
                SetProperty(ref _神将底座, value);
            }
        }

        bool _仙将底座;
        
        public bool 仙将底座
        {
            get
            {
                return _仙将底座;
            }
            set
            {
                SetProperty(ref _仙将底座, value);
            }
        }

        byte _star;

        public byte Star
        {
            get
            {
                return _star;
            }
            set
            {
                SetProperty(ref _star, value);
            }
        }
        byte _stage = 0;

        public byte Stage
        {
            get
            {
                return _stage;
            }
            set
            {
                SetProperty(ref _stage, value);
            }
        }
        string _modelName;

        public string ModelName
        {
            get
            {
                return _modelName;
            }
            set
            {
                SetProperty(ref _modelName, value);
            }
        }

        Vector3 _teleportPosition;

        public Vector3 TeleportPosition
        {
            get
            {
                return _teleportPosition;
            }
            set
            {
                SetProperty(ref _teleportPosition, value);
            }
        }
        bool _showHpBar;

        public bool ShowHpBar
        {
            get
            {
                return _showHpBar;
            }
            set
            {
                SetProperty(ref _showHpBar, value);
            }
        }
        bool _showMpBar;

        public bool ShowMpBar
        {
            get
            {
                return _showMpBar;
            }
            set
            {
                SetProperty(ref _showMpBar, value);
            }
        }
        float _hpBar;

        public float HpBar
        {
            get
            {
                return _hpBar;
            }
            set
            {
                SetProperty(ref _hpBar, value);
            }
        }
        float _mpBar;

        public float MpBar
        {
            get
            {
                return _mpBar;
            }
            set
            {
                SetProperty(ref _mpBar, value);
            }
        }
        public BattleItemViewModel ViewModel => this;

        public void Hide()
        {
        }

        public void Show()
        {
        }

        /// <summary>
        /// Attached by SetModelReady and null before that call.
        /// </summary>
        public BattleItemBinder Binder;

        /// <summary>
        /// Takes the model from the binder's ModelBox and records its current world position. It
        /// then renames the binder GameObject as MmoName(ModelName): name "X" and model "Y" give
        /// "X(Y)". If MmoName is still unset, the name begins with an empty part, such as "(Y)".
        /// </summary>
        public void SetModelReady(BattleItemBinder binder)
        {
            Binder = binder;
            this.Model = Binder.ModelBox.Model;
            this.LocalOriginalPosition = Model.gameObject.transform.position;
            
            this.Binder.name = this.MmoName + "(" +this.ModelName+")";
        }

        ICommand _onReachedTargetCommand;

        public ICommand OnReachedTargetCommand
        {
            get
            {
                return _onReachedTargetCommand;
            }
            set
            {
                SetProperty(ref _onReachedTargetCommand, value);
            }
        }

        /// <summary>
        /// This flag and the eight that follow are driven by the Buffs setter.
        /// </summary>
        bool _眩晕;

        public bool 眩晕
        {
            get
            {
                return _眩晕;
            }
            set
            {
                SetProperty(ref _眩晕, value);
            }
        }
        bool _加攻;

        public bool 加攻
        {
            get
            {
                return _加攻;
            }
            set
            {
                SetProperty(ref _加攻, value);
            }
        }
        bool _加防;

        public bool 加防
        {
            get
            {
                return _加防;
            }
            set
            {
                SetProperty(ref _加防, value);
            }
        }
        bool _灼烧;

        public bool 灼烧
        {
            get
            {
                return _灼烧;
            }
            set
            {
                SetProperty(ref _灼烧, value);
            }
        }
        bool _加速;

        public bool 加速
        {
            get
            {
                return _加速;
            }
            set
            {
                SetProperty(ref _加速, value);
            }
        }
        bool _流血;

        public bool 流血
        {
            get
            {
                return _流血;
            }
            set
            {
                SetProperty(ref _流血, value);
            }
        }
        bool _减速;

        public bool 减速
        {
            get
            {
                return _减速;
            }
            set
            {
                SetProperty(ref _减速, value);
            }
        }
        bool _魅惑;
        /// <summary>
        /// Starts as an empty dictionary, which matches the flags all starting false.
        /// </summary>
        private Dictionary<byte, byte> buffs = new Dictionary<byte, byte>();

        public bool 魅惑
        {
            get
            {
                return _魅惑;
            }
            set
            {
                SetProperty(ref _魅惑, value);
            }
        }
        bool _破防;

        public bool 破防
        {
            get
            {
                return _破防;
            }
            set
            {
                SetProperty(ref _破防, value);
            }
        }
    }


}
