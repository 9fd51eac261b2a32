/*
 * Data-binding source for the battle skill panel, registered under the name "BattleSkillViewModel"
 * in Start. It exposes current and max MP and an observable list of skill items. SetSkillInfo
 * rebuilds that list from dictionaries whose key 1 holds the skill id and key 2 holds its cost.
 * Each item looks up its BattleInstructionObject row to supply its icon, name and category.
 * Clicking an item stores its id on 战斗界面 and opens the target selection node.
 */
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;

public class BattleSkillViewModel : BindableMonoBehaviour
{
    public static BattleSkillViewModel Instance;

    void Awake()
    {
        Instance = this;
    }

    private int _currentMp;
    public int CurrentMp
    {
        get => _currentMp;
        // SetProperty raises a change notification so bound UI refreshes.
        set => SetProperty(ref _currentMp, value);
    }

    private int _maxMp;
    public int MaxMp
    {
        get => _maxMp;
        set => SetProperty(ref _maxMp, value);
    }

    void Start()
    {
        BindingHelper.AddSource("BattleSkillViewModel", this);
    }

    public void SetSkillInfo(int currentMap, int maxMap, List<Dictionary<byte, object>> skillList)
    {
        CurrentMp = currentMap;
        MaxMp = maxMap;

        // Clearing before refilling makes each call replace the previous skills completely. An
        // empty skillList leaves the list empty.
        ViewModelList.Clear();
        // The unboxing casts need the stored values to be exactly byte and int. A missing key or a
        // different boxed type throws and leaves the list partly filled.
        foreach (var dic in skillList)
        {
            // skillId
            var skillId = (byte)dic[1];
            // 消耗
            var consume = (int)dic[2];

            var itemViewModel = new ItemViewModel(skillId, consume);
            ViewModelList.Add(itemViewModel);
        }
    }

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    public class ItemViewModel : BindableObject
    {
        private BattleInstructionObject _skill;

        private int _consume;
        private bool _active;
        private string _sprite;
        private ICommand _clickCommand;

        public ItemViewModel(int skillId, int consume)
        {
            // FirstOrDefault yields null when no row has this id, and the _skill.Icon read below
            // then throws.
            _skill = MetaTable<BattleInstructionObject>.ItemList.FirstOrDefault(p => p.Id == skillId);
            ClickCommand = new DelegateCommand(OnClick);
            Consume = consume;
            Sprite = _skill.Icon;
        }

        private void OnClick()
        {
            战斗界面.Instance.SetFunctionId(Id);
            // The node opens with the same fixed title and description whichever skill was
            // clicked.
            战斗界面.Instance.ShowSelectTargetNode("选择人物技能目标", "失信狂乱", "使对方造成混乱状态");
        }

        /// <summary>
        /// Id, Name and Category read straight from the meta row and raise no change notifications.
        /// </summary>
        public int Id => _skill.Id;
        public string Name => _skill.SkillName;
        public string Category => _skill.Category;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public int Consume
        {
            get => _consume;
            set => SetProperty(ref _consume, value);
        }

        public bool Active
        {
            get => _active;
            set => SetProperty(ref _active, value);
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }
    }
}
