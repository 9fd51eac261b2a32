/*
 * Lets the player use one of the hero's two skills in battle. Start uses SkillIndex to pick a
 * skill from the hero's character meta, then puts that skill's name and icon into the shared
 * manual-command view model and onto the button label. OnInit opens the target picker for that
 * skill, and OnClickTarget sends the skill action. The nested classes hold bindable skill-list and
 * MP state.
 */
using MongoDB.Bson;
using Peppermint.DataBinding;
using Hope.Common.Model;
using Hope.Common.Code;
using Hope.Common.Meta;
using UnityEngine;
using UnityEngine.UI;
using Hope.Common.Meta.Model;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
public class BI_技能 : BattleInstruction
{
    /// <summary>
    /// Picks the hero skill this button stands for: 1 maps to Skill1 and 2 to Skill2. Any other
    /// value leaves SpellMeta null.
    /// </summary>
    public byte SkillIndex;
    public Text SkillText;
    /// <summary>
    /// Set only in Start, and only when HeroManager.CharacterMeta is loaded. OnInit and
    /// OnClickTarget both read it.
    /// </summary>
    SpellObject SpellMeta;
    public static BI_技能 Instance;

    /// <summary>
    /// Bindable state for a skill list with current and maximum MP. Each setter goes through
    /// SetProperty so bound UI sees the change.
    /// </summary>
    public class 技能视图 : BindableObject
    {
        public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();
        int _currentMp;

        public int CurrentMp
        {
            get { return _currentMp; }
            set { SetProperty(ref _currentMp, value); }
        }

        int _maxMp;

        public int MaxMp
        {
            get { return _maxMp; }
            set { SetProperty(ref _maxMp, value); }
        }
    }

    public class ItemViewModel : BindableObject
    {
        public SpellObject Spell;

        /// <summary>
        /// Copies the skill's icon into Sprite and wraps OnClick in a DelegateCommand for the bound
        /// button. consume is the MP cost shown for this skill.
        /// </summary>
        public ItemViewModel(SpellObject spellObject, int consume)
        {
            this.Spell = spellObject;
            ClickCommand = new DelegateCommand(OnClick);
            this.Sprite = Spell.Icon;
            this.Consume = consume;
            Debug.LogFormat("load skill " + Sprite);
        }

        void OnClick()
        {
        }

        /// <summary>
        /// Narrows the skill id to a byte, the same width that OnClickTarget sends.
        /// </summary>
        public byte Id { get { return (byte)Spell.Id; } }

        public string Name { get { return Spell.Name; } }

        public string Category { get { return Spell.Category.ToString(); } }

        ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        private int _consume;
        /// <summary>
        /// 单个技能消耗的魔法
        /// </summary>
        public int Consume
        {
            get { return _consume; }
            set { SetProperty(ref _consume, value); }
        }

        private bool _active;
        public bool Active
        {
            get { return _active; }
            set { SetProperty(ref _active, value); }
        }

        private string _sprite;
        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }
    }

    /// <summary>
    /// 技能视图
    /// </summary>
    private 技能视图 vm;

    void Awake()
    {
    }
    void Start()
    {
        if (SkillIndex == 1)
        {
            if (HeroManager.CharacterMeta != null)
            {
                SpellMeta = HeroManager.CharacterMeta.Skill1;
                BaseViewModel<视图_战斗_手动指令>.Instance.SpellName1 = SpellMeta.Name;
                BaseViewModel<视图_战斗_手动指令>.Instance.SpellSprite1 = SpellMeta.Icon;
                this.SkillText.text = SpellMeta.Name;
            }
        }
        else if (SkillIndex == 2)
        {
            if (HeroManager.CharacterMeta != null)
            {
                SpellMeta = HeroManager.CharacterMeta.Skill2;
                BaseViewModel<视图_战斗_手动指令>.Instance.SpellName2 = SpellMeta.Name;
                BaseViewModel<视图_战斗_手动指令>.Instance.SpellSprite2 = SpellMeta.Icon;
                this.SkillText.text = SpellMeta.Name;
            }
        }

    }

    private void OnDestroy()
    {
    }
    [HideInInspector]
    public override void OnInit()
    {
        // Opens the target picker with the skill name as the title and its Level1 text as the
        // description.
        ShowSelectTarget("选择人物攻击目标", SpellMeta.Name, SpellMeta.Level1);
    }
    public override void OnClickTarget(CombatSeat seat)
    {
        if (SpellMeta != null)
        {
            // Sends a 使用技能 action at the chosen seat, carrying the skill id as a byte.
            SendAction(SpellMeta.Name, seat, BattleInstructionType.使用技能, ((byte)SpellMeta.Id));
        }
        else
        {
            Debug.LogFormat("请选择技能");
        }
    }
}
