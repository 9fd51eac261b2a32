/*
 * Shows the spell stored in Assets.Scripts.UiState.SelectedAnimalSpell. Each time the view starts
 * showing, it copies that spell's name, its level and the description for that level into bindable
 * properties. Callers set the spell first and then call the static Show, as the spell-click
 * handler of the skill refining view does.
 */
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_武将技能介绍 : BaseViewModel<视图_武将技能介绍>
{
    private string _spellName;

    private string _spellDesc;

    private string _sprite;

    private int _level;

    protected override void OnStart()
    {
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// With no spell selected, every property keeps its value from the previous showing.
    /// </summary>
    protected override void OnShowStart()
    {
        if (Assets.Scripts.UiState.SelectedAnimalSpell != null)
        {
            SpellName = Assets.Scripts.UiState.SelectedAnimalSpell.Meta.Name;
            // Sprite is bound to the same string as SpellName, the meta's Name, not to a separate
            // icon field.
            Sprite = Assets.Scripts.UiState.SelectedAnimalSpell.Meta.Name;
            Level = Assets.Scripts.UiState.SelectedAnimalSpell.Level;
            // The level picks which of the five description fields is shown, e.g. level 3 reads
            // Meta.Level3; a level outside 1 to 5 matches no branch and keeps the previous
            // SpellDesc.
            if (Level == 1)
            {
                SpellDesc = Assets.Scripts.UiState.SelectedAnimalSpell.Meta.Level1;
            }
            else if (Level == 2)
            {
                SpellDesc = Assets.Scripts.UiState.SelectedAnimalSpell.Meta.Level2;
            }
            else if (Level == 3)
            {
                SpellDesc = Assets.Scripts.UiState.SelectedAnimalSpell.Meta.Level3;
            }
            else if (Level == 4)
            {
                SpellDesc = Assets.Scripts.UiState.SelectedAnimalSpell.Meta.Level4;
            }
            else if (Level == 5)
            {
                SpellDesc = Assets.Scripts.UiState.SelectedAnimalSpell.Meta.Level5;
            }
        }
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

    public void 升级按钮()
    {
    }

    public void 炼化按钮()
    {
    }

    public string SpellName
    {
        get => _spellName;
        set => SetProperty(ref _spellName, value);
    }

    public string SpellDesc
    {
        get => _spellDesc;
        set => SetProperty(ref _spellDesc, value);
    }
    public string Sprite
    {
        get => _sprite;
        set => SetProperty(ref _sprite, value);
    }
    public int Level
    {
        get => _level;
        set => SetProperty(ref _level, value);
    }

    /// <summary>
    /// OnShowStart reads the current selection when the view opens, so the selection must be set
    /// before this call.
    /// </summary>
    public static void Show()
    {
        Instance.View.Show(true);
    }

    public ObservableList<GainItemViewModel> BaseGain { get; set; } = new ObservableList<GainItemViewModel>();

    public ObservableList<GainItemViewModel> RefineGain { get; set; } = new ObservableList<GainItemViewModel>();

    /// <summary>
    /// One row of a gain list: a name and its value, both display strings set through the
    /// constructor.
    /// </summary>
    public class GainItemViewModel : BindableObject
    {
        private string _name;
        private string _gainValue;

        public GainItemViewModel(string name, string v)
        {
            Name = name;
            GainValue = v;
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, false);
        }

        public string GainValue
        {
            get => _gainValue;
            set => SetProperty(ref _gainValue, value, false);
        }
    }
}
