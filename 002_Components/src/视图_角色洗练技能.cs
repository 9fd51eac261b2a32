/*
 * Manages spell lists for three solution slots, 方案1 to 方案3. Opening the view, or choosing a slot
 * with 切换方案, sends 角色天赋切换 with the slot number. The server's 角色天赋获取 reply then sets SolutionType,
 * ActiveSolution and the item counts, and rebuilds RandomSpells and UnsavedRandomSpells. 开始洗练 and
 * 保存新技能 send the request that matches the slot SolutionType holds, while 激活方案 asks the server to
 * make a slot active. Advanced and Medium are two exclusive toggles, and their exclusion is kept
 * by their switch methods.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.视图;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_角色洗练技能 : BaseViewModel<视图_角色洗练技能>
{
    private string _modelName;

    private string _animalName;

    private AnimalQualityTypeCode _quality;

    private bool _hasUnsaved;


    /// <summary>
    /// The setters do not enforce exclusion between Advanced and Medium. Only 切换高级洗练 and 切换中级洗练
    /// clear the other flag.
    /// </summary>
    private bool _advanced;

    private bool _medium;

    private string _currencyValue;

    public string ModelName
    {
        get => _modelName;
        set => this.SetProperty(ref this._modelName, value, "ModelName");
    }

    public string AnimalName
    {
        get => _animalName;
        set => this.SetProperty(ref this._animalName, value, "AnimalName");
    }

    public AnimalQualityTypeCode Quality
    {
        get => _quality;
        set => this.SetProperty(ref this._quality, value, "Quality");
    }

    public bool HasUnsaved
    {
        get => _hasUnsaved;
        set => this.SetProperty(ref this._hasUnsaved, value, "HasUnsaved");
    }

    public bool Advanced
    {
        get => _advanced;
        set => this.SetProperty(ref _advanced, value, "Advanced");
    }

    public bool Medium
    {
        get => _medium;
        set => this.SetProperty(ref _medium, value, "Medium");
    }


    /// <summary>
    /// Trace: with Advanced false and Medium true, a call gives Advanced true and Medium false. A
    /// second call gives Advanced false and leaves Medium false, so both can be off but never both
    /// on through these methods.
    /// </summary>
    public void 切换高级洗练()
    {
        this.Advanced = !this.Advanced;

        if (this.Advanced)
        {
            this.Medium = false;
        }
    }


    /// <summary>
    /// This mirrors 切换高级洗练. Turning Medium on clears Advanced, and turning it off leaves Advanced
    /// unchanged.
    /// </summary>
    public void 切换中级洗练()
    {
        this.Medium = !this.Medium;

        if (this.Medium)
        {
            this.Advanced = false;
        }
    }

    private void OnEnable()
    {
        // The handler is attached only while the component is enabled, so replies that arrive
        // while it is disabled are lost.
        NetworkFactory.AddSubEventListener(SubEventCode.角色天赋获取, this.On角色_天赋_获取);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.角色天赋获取, this.On角色_天赋_获取);
    }

    private void On角色_天赋_获取(EventData response)
    {
        // Payload keys: 1 holds the unlocked spells and 2 the unsaved spells, both lists of
        // ByteItem. Keys 3 and 4 hold the current and target item counts, 5 the shown slot and 6
        // the active slot.
        GameUtils.TryReadDic<IList>(response.Parameters, 1, out var unlockIdList);
        GameUtils.TryReadDic<IList>(response.Parameters, 2, out var unsaveddSpellDataList);
        GameUtils.TryReadDic<int>(response.Parameters, 3, out var propAmount);
        GameUtils.TryReadDic<int>(response.Parameters, 4, out var targetPropAmount);
        GameUtils.TryReadDic<PlayerSpellSolutionType>(response.Parameters, 5, out var solutionType);
        GameUtils.TryReadDic<PlayerSpellSolutionType>(response.Parameters, 6, out var activeSolution);

        // The server value overwrites the slot chosen locally in 切换方案, so the reply has the final
        // say on which slot is displayed.
        this.SolutionType = solutionType;
        this.ActiveSolution = activeSolution;

        this.CurrentPropAmount = propAmount;
        this.TargetPropAmount = targetPropAmount;

        // RandomSpells is rebuilt from scratch. Ids with no SpellObject meta are dropped without
        // any log.
        this.RandomSpells.Clear();

        // foreach casts each entry to ByteItem, so a missing or null list throws here before the
        // unsaved list is handled.
        foreach (ByteItem item in unlockIdList)
        {
            var spellMeta = MetaTable<SpellObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);

            if (spellMeta != null)
            {
                var spell = new AnimalSpellViewModel(item.Id)
                {
                    Level = item.V,
                    Sprite = spellMeta.Icon
                };

                // Only unlocked spells get a click command. The unsaved entries built below have
                // none.
                spell.ClickCommand = new DelegateCommand(() => { this.OnClickSpell(spell); });

                // UpdateSpellDesc runs after the initializer has set Level and Sprite.
                spell.UpdateSpellDesc();

                this.RandomSpells.Add(spell);
            }
        }

        this.UnsavedRandomSpells.Clear();

        foreach (ByteItem item in unsaveddSpellDataList)
        {
            var spellMeta = MetaTable<SpellObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);

            if (spellMeta != null)
            {
                var spell = new AnimalSpellViewModel(item.Id)
                {
                    Level = item.V,
                    Sprite = spellMeta.Icon
                };

                spell.UpdateSpellDesc();

                this.UnsavedRandomSpells.Add(spell);
            }
        }

        // HasUnsaved follows the raw server list, not the filtered collection. For example, 2
        // unsaved ids that both lack meta still give HasUnsaved true while UnsavedRandomSpells
        // stays empty.
        if (unsaveddSpellDataList.Count > 0)
        {
            this.HasUnsaved = true;
        }
        else
        {
            this.HasUnsaved = false;
        }
    }


    public string CurrencyValue
    {
        get => _currencyValue;
        set => this.SetProperty(ref this._currencyValue, value, "CurrencyValue");
    }

    private void OnClickSpell(AnimalSpellViewModel vm)
    {
        // The selection is handed to 视图_武将技能介绍 through the static UiState field rather than as an
        // argument, so it is set before Show is called.
        UiState.SelectedAnimalSpell = vm;
        视图_武将技能介绍.Show();
    }

    private ICommand _切换方案1按钮;

    private ICommand _切换方案2按钮;

    private ICommand _切换方案3按钮;

    public ICommand 切换方案1按钮
    {
        get => _切换方案1按钮;
        set => this.SetProperty(ref this._切换方案1按钮, value, "切换方案1按钮");
    }

    public ICommand 切换方案2按钮
    {
        get => _切换方案2按钮;
        set => this.SetProperty(ref this._切换方案2按钮, value, "切换方案2按钮");
    }

    public ICommand 切换方案3按钮
    {
        get => _切换方案3按钮;
        set => this.SetProperty(ref this._切换方案3按钮, value, "切换方案3按钮");
    }

    private ICommand _激活方案1按钮;

    private ICommand _激活方案2按钮;

    private ICommand _激活方案3按钮;

    public ICommand 激活方案1按钮
    {
        get => _激活方案1按钮;
        set => this.SetProperty(ref this._激活方案1按钮, value, "激活方案1按钮");
    }

    public ICommand 激活方案2按钮
    {
        get => _激活方案2按钮;
        set => this.SetProperty(ref this._激活方案2按钮, value, "激活方案2按钮");
    }

    public ICommand 激活方案3按钮
    {
        get => _激活方案3按钮;
        set => this.SetProperty(ref this._激活方案3按钮, value, "激活方案3按钮");
    }

    protected override void OnStart()
    {
        // The default slot is 方案1. OnShowStart sends whatever SolutionType holds, so later shows
        // re-request the last slot viewed or returned by the server.
        this.SolutionType = PlayerSpellSolutionType.方案1;
        this.切换方案1按钮 = new DelegateCommand(() => { this.切换方案(PlayerSpellSolutionType.方案1); });
        this.切换方案2按钮 = new DelegateCommand(() => { this.切换方案(PlayerSpellSolutionType.方案2); });
        this.切换方案3按钮 = new DelegateCommand(() => { this.切换方案(PlayerSpellSolutionType.方案3); });
        this.激活方案1按钮 = new DelegateCommand(() => { this.激活方案(PlayerSpellSolutionType.方案1); });
        this.激活方案2按钮 = new DelegateCommand(() => { this.激活方案(PlayerSpellSolutionType.方案2); });
        this.激活方案3按钮 = new DelegateCommand(() => { this.激活方案(PlayerSpellSolutionType.方案3); });
    }

    /// <summary>
    /// This sends only the request. ActiveSolution changes only when a later 角色天赋获取 event carries
    /// key 6.
    /// </summary>
    private void 激活方案(PlayerSpellSolutionType solution)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.角色天赋方案切换, new object[]
        {
            (byte)solution
        });
    }


    /// <summary>
    /// SolutionType is set before sending, so bindings switch slots at once. The request carries
    /// the new value, cast to its byte value of 1 to 3.
    /// </summary>
    private void 切换方案(PlayerSpellSolutionType solution)
    {
        this.SolutionType = solution;
        NetworkFactory.SendOperationEvent(OperationEventCode.角色天赋切换, new object[]
        {
            (byte)this.SolutionType
        });
    }

    /// <summary>
    /// This flips the flag locally and sends nothing to the server.
    /// </summary>
    private void OnClickLock(LockItemViewModel vm)
    {
        vm.Locked = !vm.Locked;
    }

    protected override void OnShowStart()
    {
        // This requests the data for the current slot on every show. The lists fill only when
        // 角色天赋获取 arrives.
        NetworkFactory.SendOperationEvent(OperationEventCode.角色天赋切换, new object[]
        {
            (byte)this.SolutionType
        });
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
    /// This picks one of three operation codes by slot. A SolutionType outside 方案1 to 方案3 sends
    /// nothing.
    /// </summary>
    public void 开始洗练()
    {
        if (this.SolutionType == PlayerSpellSolutionType.方案1)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.角色天赋开始洗练, Array.Empty<object>());
        }
        else if (this.SolutionType == PlayerSpellSolutionType.方案2)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.角色天赋开始洗练二, Array.Empty<object>());
        }
        else if (this.SolutionType == PlayerSpellSolutionType.方案3)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.角色天赋开始洗练三, Array.Empty<object>());
        }
    }

    /// <summary>
    /// This uses the same slot-to-code mapping as 开始洗练, with the same no-op for any other value.
    /// </summary>
    public void 保存新技能()
    {
        if (this.SolutionType == PlayerSpellSolutionType.方案1)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.角色天赋替换, Array.Empty<object>());
        }
        else if (this.SolutionType == PlayerSpellSolutionType.方案2)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.角色天赋替换二, Array.Empty<object>());
        }
        else if (this.SolutionType == PlayerSpellSolutionType.方案3)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.角色天赋替换三, Array.Empty<object>());
        }
    }

    /// <summary>
    /// A required-item row, with its colour fixed at construction. Real 3 against target 5 gives
    /// red, and 5 against 5 gives green. Setting RealAmount or TargetAmount later does not recolour
    /// the row.
    /// </summary>
    public class PropItemViewModel : BindableObject
    {
        public PropItemViewModel(PropObject meta, int realAmount, int targetAmount)
        {
            // The lambda captures meta, so the detail view opens for this row's item.
            this.ClickPropMeta = new DelegateCommand(() => { 视图_道具静态详情.Show(meta); });
            this.Sprite = meta.Icon;
            this.RealAmount = realAmount;
            this.TargetAmount = targetAmount;

            if (this.RealAmount >= this.TargetAmount)
            {
                this.TextColor = Color.green;
            }
            else
            {
                this.TextColor = Color.red;
            }
        }

        private int _realAmount;

        public int RealAmount
        {
            get => _realAmount;
            set => this.SetProperty(ref this._realAmount, value, "RealAmount", false);
        }


        private int _targetAmount;

        public int TargetAmount
        {
            get => _targetAmount;
            set => this.SetProperty(ref this._targetAmount, value, "TargetAmount", false);
        }


        private string _sprite;

        public string Sprite
        {
            get => _sprite;
            set => this.SetProperty(ref this._sprite, value, "Sprite", false);
        }


        private Color _textColor;

        public Color TextColor
        {
            get => _textColor;
            set => this.SetProperty(ref this._textColor, value, "TextColor", false);
        }


        private ICommand _clickPropMeta;

        public ICommand ClickPropMeta
        {
            get => _clickPropMeta;
            set => this.SetProperty(ref this._clickPropMeta, value, "ClickPropMeta", false);
        }
    }

    /// <summary>
    /// A lock flag per entry, with a click command set from outside this class.
    /// </summary>
    public class LockItemViewModel : BindableObject
    {
        private bool _locked;

        public bool Locked
        {
            get => _locked;
            set => this.SetProperty(ref this._locked, value, "Locked", false);
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => this.SetProperty(ref this._clickCommand, value, "ClickCommand", false);
        }
    }

    int _id;

    int _currentPropAmount;

    int _targetPropAmount;

    int _targetGold;

    private Color _goldColor;

    public int Id
    {
        get => _id;
        set => this.SetProperty(ref this._id, value, "Id");
    }

    public int CurrentPropAmount
    {
        get => _currentPropAmount;
        set => this.SetProperty(ref this._currentPropAmount, value, "CurrentPropAmount");
    }

    public int TargetPropAmount
    {
        get => _targetPropAmount;
        set => this.SetProperty(ref this._targetPropAmount, value, "TargetPropAmount");
    }

    public int TargetGold
    {
        get => _targetGold;
        set => this.SetProperty(ref this._targetGold, value, "TargetGold");
    }

    public Color GoldColor
    {
        get => this._goldColor;
        set => this.SetProperty(ref this._goldColor, value, "GoldColor");
    }

    private bool _selected;

    public bool Selected
    {
        get => this._selected;
        set => this.SetProperty(ref this._selected, value, "Selected");
    }

    private bool _hasNextLevel;

    public bool HasNextLevel
    {
        get => this._hasNextLevel;
        set => this.SetProperty(ref this._hasNextLevel, value, "HasNextLevel");
    }

    private int _level;

    public int Level
    {
        get => this._level;
        set => this.SetProperty(ref this._level, value, "Level");
    }

    private int _nextLevel;

    public int NextLevel
    {
        get => this._nextLevel;
        set => this.SetProperty(ref this._nextLevel, value, "NextLevel");
    }

    private string _name;

    public string Name
    {
        get => this._name;
        set => this.SetProperty(ref this._name, value, "Name");
    }

    private string _nextName;

    public string NextName
    {
        get => this._nextName;
        set => this.SetProperty(ref this._nextName, value, "NextName");
    }


    private string _sprite;

    public string Sprite
    {
        get => _sprite;
        set => this.SetProperty(ref this._sprite, value, "Sprite");
    }

    private string _nextSprite;

    public string NextSprite
    {
        get => this._nextSprite;
        set => this.SetProperty(ref this._nextSprite, value, "NextSprite");
    }

    private ICommand _clickCommand;


    public ObservableList<LockItemViewModel> LockList { get; set; } =
        new ObservableList<LockItemViewModel>();


    public ObservableList<PropItemViewModel> PropList { get; set; } =
        new ObservableList<PropItemViewModel>();

    /// <summary>
    /// This collection and UnsavedRandomSpells are get-only and only cleared and refilled, so the
    /// bound instances never change.
    /// </summary>
    public ObservableList<AnimalSpellViewModel> RandomSpells { get; } =
        new ObservableList<AnimalSpellViewModel>();

    public ObservableList<AnimalSpellViewModel> UnsavedRandomSpells { get; } =
        new ObservableList<AnimalSpellViewModel>();

    public ICommand ClickCommand
    {
        get => this._clickCommand;
        set => this.SetProperty(ref this._clickCommand, value, "ClickCommand");
    }


    private PlayerSpellSolutionType _solutionType;

    public PlayerSpellSolutionType SolutionType
    {
        get => _solutionType;
        set => this.SetProperty(ref this._solutionType, value, "SolutionType");
    }


    private PlayerSpellSolutionType _activeSolution;

    public PlayerSpellSolutionType ActiveSolution
    {
        get => _activeSolution;
        set => this.SetProperty(ref this._activeSolution, value, "ActiveSolution");
    }

    /// <summary>
    /// This is byte-backed, starting at 1: 方案1 is 1, 方案2 is 2 and 方案3 is 3. These are the values
    /// the (byte) casts send.
    /// </summary>
    public enum PlayerSpellSolutionType : byte
    {
        方案1 = 0x1,
        方案2,
        方案3
    }
}
