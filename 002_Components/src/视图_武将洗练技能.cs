/*
 * Drives the skill refining screen for the animal in Assets.Scripts.UiState.SelectedAnimal.
 * Showing the view fills in its model, name and quality and asks the server for refining data; the
 * reply rebuilds the current and unsaved spell lists and the prop amounts. The player locks any of
 * five slots and picks medium, advanced or neither refining. 开始洗练 sends these choices with the
 * animal's id, and 保存新技能 sends a save request for that animal. Clicking a spell stores it in
 * UiState and opens the spell detail view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.视图;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_武将洗练技能 : BaseViewModel<视图_武将洗练技能>
{
    private string _modelName;

    private string _animalName;

    private AnimalQualityTypeCode _quality;

    private bool _hasUnsaved;

    private bool _advanced;

    private bool _medium;

    private string _currencyValue;

    private int _id;

    private int _currentPropAmount;

    private int _targetPropAmount;

    private int _targetGold;

    private Color _goldColor;

    private bool _selected;

    private bool _hasNextLevel;

    private int _level;

    private int _nextLevel;

    private string _name;

    private string _nextName;

    private string _sprite;

    private string _nextSprite;

    private ICommand _clickCommand;

    public string ModelName
    {
        get => _modelName;
        set => SetProperty(ref _modelName, value);
    }

    public string AnimalName
    {
        get => _animalName;
        set => SetProperty(ref _animalName, value);
    }

    public AnimalQualityTypeCode Quality
    {
        get => _quality;
        set => SetProperty(ref _quality, value);
    }


    public ObservableList<LockItemViewModel> LockList { get; set; } = new ObservableList<LockItemViewModel>();

    public ObservableList<PropItemViewModel> PropList { get; set; } = new ObservableList<PropItemViewModel>();

    public ObservableList<AnimalSpellViewModel> RandomSpells { get; } = new ObservableList<AnimalSpellViewModel>();

    public ObservableList<AnimalSpellViewModel> UnsavedRandomSpells { get; } = new ObservableList<AnimalSpellViewModel>();

    public bool HasUnsaved
    {
        get => _hasUnsaved;
        set => SetProperty(ref _hasUnsaved, value);
    }

    public bool Advanced
    {
        get => _advanced;
        set => SetProperty(ref _advanced, value);
    }

    public bool Medium
    {
        get => _medium;
        set => SetProperty(ref _medium, value);
    }

    /// <summary>
    /// The two toggles exclude each other: switching one on switches the other off, and switching
    /// it off leaves both off, so at most one of Medium and Advanced is true when 开始洗练 sends them.
    /// </summary>
    public void 切换高级洗练()
    {
        Advanced = !Advanced;
        if (Advanced)
        {
            Medium = false;
        }
    }

    public void 切换中级洗练()
    {
        Medium = !Medium;
        if (Medium)
        {
            Advanced = false;
        }
    }

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.武将_洗练技能_需求, 武将_洗练技能_需求);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_洗练技能_需求, 武将_洗练技能_需求);
    }

    public string CurrencyValue
    {
        get => _currencyValue;
        set => SetProperty(ref _currencyValue, value);
    }

    /// <summary>
    /// Key 1 holds the current spells and key 2 the unsaved ones, each as ByteItem entries whose Id
    /// selects the SpellObject meta and whose V is the level. Keys 3 and 4 give the current and
    /// target prop amounts. Both lists are cleared and rebuilt on every reply.
    /// </summary>
    private void 武将_洗练技能_需求(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList skillsLock);
        GameUtils.TryReadDic(response.Parameters, 2, out IList skillsUnsaved);
        GameUtils.TryReadDic(response.Parameters, 3, out int currentPropAmount);
        GameUtils.TryReadDic(response.Parameters, 4, out int targetPropAmount);

        RandomSpells.Clear();

        // The foreach casts each element to ByteItem, so an element of another type throws
        // InvalidCastException.
        foreach (ByteItem item in skillsLock)
        {
            var meta = MetaTable<SpellObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
            // An id with no meta entry is skipped, so the bound list can be shorter than the
            // reply.
            if (meta != null)
            {
                var vm = new AnimalSpellViewModel(item.Id) {Level = item.V, Sprite = meta.Icon};
                vm.UpdateSpellDesc();
                RandomSpells.Add(vm);
            }
        }

        UnsavedRandomSpells.Clear();

        foreach (ByteItem item in skillsUnsaved)
        {
            var meta = MetaTable<SpellObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
            if (meta != null)
            {
                var vm = new AnimalSpellViewModel(item.Id) {Level = item.V, Sprite = meta.Icon};
                vm.UpdateSpellDesc();
                UnsavedRandomSpells.Add(vm);
            }
        }

        // HasUnsaved uses the count of raw reply entries, not of the view models added, so entries
        // skipped for missing meta still count.
        if (skillsUnsaved.Count > 0)
        {
            HasUnsaved = true;
        }
        else
        {
            HasUnsaved = false;
        }

        CurrentPropAmount = currentPropAmount;
        TargetPropAmount = targetPropAmount;
    }

    /// <summary>
    /// The spell detail view reads UiState.SelectedAnimalSpell in its OnShowStart, which is why the
    /// selection is stored before Show is called.
    /// </summary>
    private void OnClickSpell(AnimalSpellViewModel vm)
    {
        Assets.Scripts.UiState.SelectedAnimalSpell = vm;
        视图_武将技能介绍.Show();
    }

    /// <summary>
    /// Builds the five lock slots once; the order of LockList is the order of the flags that 开始洗练
    /// sends.
    /// </summary>
    protected override void OnStart()
    {
        LockList.Clear();
        AddLockItem();
        AddLockItem();
        AddLockItem();
        AddLockItem();
        AddLockItem();
    }

    /// <summary>
    /// The lambda captures the vm created in this call, so each slot's command toggles only its own
    /// Locked.
    /// </summary>
    private void AddLockItem()
    {
        var vm = new LockItemViewModel();
        vm.ClickCommand = new DelegateCommand(() => { OnClickLock(vm); });
        LockList.Add(vm);
    }


    private void OnClickLock(LockItemViewModel vm)
    {
        vm.Locked = !vm.Locked;
    }

    /// <summary>
    /// Needs UiState.SelectedAnimal to be set, because its fields are read without a null check;
    /// the reply is handled by 武将_洗练技能_需求.
    /// </summary>
    protected override void OnShowStart()
    {
        ModelName = Assets.Scripts.UiState.SelectedAnimal.ModelMeta.Name;
        AnimalName = Assets.Scripts.UiState.SelectedAnimal.AnimalName;
        Quality = Assets.Scripts.UiState.SelectedAnimal.Meta.Quality;

        NetworkFactory.SendOperationEvent(OperationEventCode.武将_洗练技能_需求, Assets.Scripts.UiState.SelectedAnimal.Id);
    }

    protected override void OnShowFinished()
    {
    }

    protected override void OnHideStart()
    {
    }

    protected override void OnHideFinished()
    {
    }

    /// <summary>
    /// Builds one flag per lock slot in list order, e.g. locks on slots 1 and 3 give true, false,
    /// true, false, false. It sends them after the animal id and the Medium and Advanced flags.
    /// </summary>
    public void 开始洗练()
    {
        var list = new List<bool>();

        foreach (var item in LockList)
        {
            if (item.Locked)
            {
                list.Add(true);
            }
            else
            {
                list.Add(false);
            }
        }

        NetworkFactory.SendOperationEvent(OperationEventCode.武将_洗练技能, Assets.Scripts.UiState.SelectedAnimal.Id, Medium, Advanced, list.ToArray());
    }

    /// <summary>
    /// Sends only the animal id, with no spell list.
    /// </summary>
    public void 保存新技能()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_保存洗练技能, Assets.Scripts.UiState.SelectedAnimal.Id);
    }

    public int Id
    {
        get => _id;
        set => SetProperty(ref _id, value);
    }

    public int CurrentPropAmount
    {
        get => _currentPropAmount;
        set => SetProperty(ref _currentPropAmount, value);
    }

    public int TargetPropAmount
    {
        get => _targetPropAmount;
        set => SetProperty(ref _targetPropAmount, value);
    }

    public int TargetGold
    {
        get => _targetGold;
        set => SetProperty(ref _targetGold, value);
    }

    public Color GoldColor
    {
        get => _goldColor;
        set => SetProperty(ref _goldColor, value);
    }

    public bool Selected
    {
        get => _selected;
        set => SetProperty(ref _selected, value);
    }

    public bool HasNextLevel
    {
        get => _hasNextLevel;
        set => SetProperty(ref _hasNextLevel, value);
    }

    public int Level
    {
        get => _level;
        set => SetProperty(ref _level, value);
    }

    public int NextLevel
    {
        get => _nextLevel;
        set => SetProperty(ref _nextLevel, value);
    }

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    public string NextName
    {
        get => _nextName;
        set => SetProperty(ref _nextName, value);
    }

    public string Sprite
    {
        get => _sprite;
        set => SetProperty(ref _sprite, value);
    }

    public string NextSprite
    {
        get => _nextSprite;
        set => SetProperty(ref _nextSprite, value);
    }

    public ICommand ClickCommand
    {
        get => _clickCommand;
        set => SetProperty(ref _clickCommand, value);
    }

    /// <summary>
    /// One prop requirement row; clicking it opens the static detail for the meta captured at
    /// construction.
    /// </summary>
    public class PropItemViewModel : BindableObject
    {
        private int _realAmount;

        private int _targetAmount;

        private string _sprite;

        private Color _textColor;

        private ICommand _clickPropMeta;

        public PropItemViewModel(PropObject meta, int realAmount, int targetAmount)
        {
            ClickPropMeta = new DelegateCommand(() => { 视图_道具静态详情.Show(meta); });

            Sprite = meta.Icon;
            RealAmount = realAmount;
            TargetAmount = targetAmount;

            // The color is chosen once, here: green when the owned amount meets the target, e.g. 5
            // of 5, and red when short, e.g. 3 of 5. Setting RealAmount later does not recolor it.
            if (RealAmount >= TargetAmount)
            {
                TextColor = Color.green;
            }
            else
            {
                TextColor = Color.red;
            }
        }

        public int RealAmount
        {
            get => _realAmount;
            set => SetProperty(ref _realAmount, value, false);
        }

        public int TargetAmount
        {
            get => _targetAmount;
            set => SetProperty(ref _targetAmount, value, false);
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, false);
        }

        public Color TextColor
        {
            get => _textColor;
            set => SetProperty(ref _textColor, value, false);
        }

        public ICommand ClickPropMeta
        {
            get => _clickPropMeta;
            set => SetProperty(ref _clickPropMeta, value, false);
        }
    }

    /// <summary>
    /// One lock slot; its Locked value is flipped by the ClickCommand that AddLockItem assigns.
    /// </summary>
    public class LockItemViewModel : BindableObject
    {
        private bool _locked;

        private ICommand _clickCommand;

        public bool Locked
        {
            get => _locked;
            set => SetProperty(ref _locked, value, false);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, false);
        }
    }
}
