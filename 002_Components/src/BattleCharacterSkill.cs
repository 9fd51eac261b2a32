/*
 * Shows the player's battle skills with their MP cost. A caller passes current and maximum MP plus
 * raw skill dictionaries to SetSkillInfo on the static Instance, which rebuilds ViewModelList and
 * registers the component as a binding source. Each item resolves its skill record from the
 * BattleInstructionObject meta table. Clicking an item hands the skill id to the battle screen's
 * Instance and opens target selection. Start also hooks logging to the show and hide events of a
 * view found by name.
 */
using Doozy.Engine.UI;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Collections.Generic;
using System.Linq;

public class BattleCharacterSkill : BindableMonoBehaviour
{
    public static BattleCharacterSkill Instance;
    void Awake()
    {
        // The last instance to wake wins, and callers reach SetSkillInfo through this field.
        Instance = this;
    }
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    int _currentMp;
    public int CurrentMp
    {
        get { return _currentMp; }
        set
        {
            SetProperty(ref _currentMp, value);
        }
    }

    int _maxMp;
    public int MaxMp
    {
        get { return _maxMp; }
        set
        {
            SetProperty(ref _maxMp, value);
        }
    }

    UIView _view;
    void Start()
    {
        _view = Doozy.Engine.UI.Base.UIComponentBase<UIView>.Database.FirstOrDefault(p => p.ViewName == "玩家法术");
        _view.ShowBehavior.OnFinished.Event.AddListener(OnViewShow);
        _view.HideBehavior.OnFinished.Event.AddListener(OnViewHide);
    }

    public void SetSkillInfo(int currentMap, int maxMap, List<Dictionary<byte, object>> skillList)
    {
        CurrentMp = currentMap;
        MaxMp = maxMap;
        // Cleared before refilling, so repeated calls replace the skills rather than append to
        // them.
        ViewModelList.Clear();
        foreach (var skill in skillList)
        {
            // Unboxing casts need the exact stored types: the SkillId value must be a boxed byte
            // and the MP value a boxed int, or an InvalidCastException is thrown; a missing key
            // throws KeyNotFoundException.
            var skillId = (byte)skill[(byte)BattleInstructionParam.SkillId];
            var consume = (int)skill[(byte)BattleInstructionParam.MP];
            var itemViewModel = new ItemViewModel(skillId, consume);
            ViewModelList.Add(itemViewModel);
        }

        BindingHelper.AddSource(nameof(BattleCharacterSkill), this);
    }
    private void OnViewShow()
    {
        GameLog.Info("view is show");
    }
    private void OnViewHide()
    {
        GameLog.Info("view is hide");
    }

    public class ItemViewModel : BindableObject
    {
        public ItemViewModel(int skillId, int consume)
        {
            // The id must exist in the meta table, because FirstOrDefault yields null otherwise
            // and _skill.Icon below dereferences it.
            _skill = MetaTable<BattleInstructionObject>.ItemList.FirstOrDefault(p => p.Id == skillId);
            ClickCommand = new DelegateCommand(OnClick);
            Sprite = _skill.Icon;
            Consume = consume;
        }

        void OnClick()
        {
            // Stores the skill id on the battle screen first, then shows its target-selection node
            // with this skill's name.
            战斗界面.Instance.SetFunctionId(Id);
            战斗界面.Instance.ShowSelectTargetNode("选择人物技能目标", _skill.SkillName, "请选择目标");
        }

        /// <summary>
        /// These forward to the meta record and raise no change notification.
        /// </summary>
        public int Id => _skill.Id;
        public string Name => _skill.SkillName;
        public string Category => _skill.Category;
        BattleInstructionObject _skill;

        ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get => this._clickCommand;
            set => SetProperty(ref this._clickCommand, value);
        }

        int _consume;
        public int Consume
        {
            get => this._consume;
            set => SetProperty(ref this._consume, value);
        }
        
        bool _active;
        public bool Active
        {
            get => this._active;
            set => SetProperty(ref this._active, value);
        }
        
        private string _sprite;
        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }
    }
}
