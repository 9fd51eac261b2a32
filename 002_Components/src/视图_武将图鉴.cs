/*
 * Drives a browsing screen for AnimalObject metas grouped by country. Showing it opens the Wei
 * tab. ClickPageTab rebuilds ViewModelList from the enabled metas of that country and selects the
 * first one. OnClickItem copies the item's stats into the top-level properties and rebuilds
 * StarItemList from its Quality. OnClickStarItem picks a star tab, recomputes Growth and calls
 * UpdateStarSpell, which fills SpellList from the matching Star0 to Star7 list. _selectedViewModel
 * and _selectedStarItem carry the current selection between these steps.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class 视图_武将图鉴 : BaseViewModel<视图_武将图鉴>
{
    /// <summary>
    /// The constructor reads PrefabModel and GameManager.Instance without checks, so it needs a
    /// meta with a PrefabModel and an existing GameManager.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public AnimalObject Meta;
        public ModelObject ModelMeta;

        public ObservableList<Components.Player.Scripts.PlayerViewModel.SpellViewModel> FixSpells { get; } = new ();
        public ObservableList<Components.Player.Scripts.PlayerViewModel.SpellViewModel> RandomSpells { get; } = new ();

        private Color _color;
        private ICommand _clickCommand;
        private bool _selected;
        private AnimalQualityTypeCode _quality;
        private string _animalName;
        private string _modelName;
        private CountryTypeCode _country;
        private int _animalType;
        private int _ap;
        private int _mp;
        private int _hp;
        private int _sp;
        private string _sprite;

        public ItemViewModel(AnimalObject meta)
        {
            Meta = meta;
            ModelMeta = Meta.PrefabModel;
            Sprite = ModelMeta.IconPrefab;
            Country = meta.Country;
            ModelName = meta.PrefabModel.Name;
            Quality = meta.Quality;
            AnimalName = meta.AnimalName;
            Color = GameManager.Instance.GetCountryColor(meta.Country);
        }

        public int Id => Meta.Id;

        public Color Color
        {
            get => _color;
            set => SetProperty(ref _color, value, false);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, false);
        }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value, false);
        }

        public AnimalQualityTypeCode Quality
        {
            get => _quality;
            set => SetProperty(ref _quality, value, false);
        }

        public string AnimalName
        {
            get => _animalName;
            set => SetProperty(ref _animalName, value, false);
        }

        public string ModelName
        {
            get => _modelName;
            set => SetProperty(ref _modelName, value, false);
        }

        public CountryTypeCode Country
        {
            get => _country;
            set => SetProperty(ref _country, value, false);
        }

        public int AnimalType
        {
            get => _animalType;
            set => SetProperty(ref _animalType, value, false);
        }

        public int Ap
        {
            get => _ap;
            set => SetProperty(ref _ap, value, false);
        }

        public int Mp
        {
            get => _mp;
            set => SetProperty(ref _mp, value, false);
        }

        public int Hp
        {
            get => _hp;
            set => SetProperty(ref _hp, value, false);
        }

        public int Sp
        {
            get => _sp;
            set => SetProperty(ref _sp, value, false);
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, false);
        }
    }

    string _animalName;
    string _modelName;
    int _star;
    CountryTypeCode _country;

    int _hpInit;
    int _mpInit;
    int _apInit;
    int _spInit;
    float _growthMin;
    float _growthMax;
    string _growth;
    AnimalQualityTypeCode _quality;

    public string AnimalName {
        get => _animalName;
        set => SetProperty(ref _animalName, value);
    }

    public string ModelName {
        get => _modelName;
        set => SetProperty(ref _modelName, value);
    }

    public int Star {
        get => _star;
        set => SetProperty(ref _star, value);
    }

    public CountryTypeCode Country {
        get => _country;
        set => SetProperty(ref _country, value);
    }

    public int HpInit {
        get => _hpInit;
        set => SetProperty(ref _hpInit, value);
    }

    public int MpInit {
        get => _mpInit;
        set => SetProperty(ref _mpInit, value);
    }

    public int ApInit {
        get => _apInit;
        set => SetProperty(ref _apInit, value);
    }

    public int SpInit {
        get => _spInit;
        set => SetProperty(ref _spInit, value);
    }

    public float GrowthMin {
        get => _growthMin;
        set => SetProperty(ref _growthMin, value);
    }

    public float GrowthMax {
        get => _growthMax;
        set => SetProperty(ref _growthMax, value);
    }

    public string Growth {
        get => _growth;
        set => SetProperty(ref _growth, value);
    }

    public AnimalQualityTypeCode Quality {
        get => _quality;
        set => SetProperty(ref _quality, value);
    }

    /// <summary>
    /// Within this class it is set only in OnClickItem; OnClickStarItem and UpdateStarSpell read
    /// it.
    /// </summary>
    public ItemViewModel _selectedViewModel { get; set; }
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new();
    public ObservableList<Assets.Scripts.视图.AnimalSpellViewModel> SpellList { get; set; } = new();

    /// <summary>
    /// Holds the star tabs of the selected item and is rebuilt on each item click.
    /// </summary>
    public ObservableList<StarItemViewModel> StarItemList { get; set; } = new();

    public void TestAdd() {
        NetworkFactory.SendOperation(OperationCode.Code_30_TestTriggerDay, 1);
    }

    /// <summary>
    /// Keeps a single selection by clearing Selected on every item first. It then publishes the
    /// chosen item under the binding source key SelectedSampleAnimal before copying its stats.
    /// </summary>
    void OnClickItem(ItemViewModel vm)
    {
        foreach (var item in ViewModelList)
        {
            item.Selected = false;
        }

        vm.Selected = true;
        _selectedViewModel = vm;
        BindingHelper.AddSource("SelectedSampleAnimal", _selectedViewModel);

        // Without a model meta, the item stays selected but the detail properties and star tabs
        // keep their previous values.
        if (vm.ModelMeta is null)
        {
            return;
        }

        AnimalName = vm.Meta.AnimalName;
        ModelName = vm.ModelMeta.Name;
        Country = vm.Meta.Country;
        HpInit = vm.Meta.HpInit;
        MpInit = vm.Meta.MpInit;
        ApInit = vm.Meta.ApInit;
        SpInit = vm.Meta.SpInit;
        // Growth limits are stored divided by 10000, so 12500 becomes 1.25.
        GrowthMin = vm.Meta.GrowthMin / 10000f;
        GrowthMax = vm.Meta.GrowthMax / 10000f;
        Quality = vm.Meta.Quality;

        // This uses the current culture's number format. OnClickStarItem rewrites Growth with the
        // invariant culture when it selects a tab.
        Growth = (vm.Meta.GrowthMax / 10000f).ToString();

        // Heroic gets tabs 0 to 7, and Elite gets tabs 0 to 5 plus 7 (no 6). Any other quality
        // gets no tabs.
        StarItemList.Clear();
        if (vm.Meta.Quality == AnimalQualityTypeCode.Heroic)
        {
            AddStarItem(0, "0星");
            AddStarItem(1, "1星");
            AddStarItem(2, "2星");
            AddStarItem(3, "3星");
            AddStarItem(4, "4星");
            AddStarItem(5, "5星");
            AddStarItem(6, "神将");
            AddStarItem(7, "仙将");
        }
        else if (vm.Meta.Quality == AnimalQualityTypeCode.Elite)
        {
            AddStarItem(0, "0星");
            AddStarItem(1, "1星");
            AddStarItem(2, "2星");
            AddStarItem(3, "3星");
            AddStarItem(4, "4星");
            AddStarItem(5, "5星");
            AddStarItem(7, "仙将");
        }

        // If no star tab exists, starItem is null and no star tab is selected.
        var starItem = StarItemList.FirstOrDefault(p => p.Star == 0);
        if (starItem != null)
        {
            OnClickStarItem(starItem);
        }
        UpdateStarSpell();
    }

    /// <summary>
    /// Does nothing unless both a star tab and an item are selected. Star mirrors the tab number. A
    /// tab outside 0 to 7 leaves spells as the empty list made here, so SpellList ends up cleared.
    /// </summary>
    void UpdateStarSpell()
    {
        if (_selectedStarItem is null)
        {
            return;
        }

        if (_selectedViewModel is null)
        {
            return;
        }

        SpellList.Clear();
        List<ByteItem> spells = new List<ByteItem>();

        if (_selectedStarItem.Star == 0)
        {
            Star = 0;
            spells = _selectedViewModel.Meta.Star0;
        }
        if (_selectedStarItem.Star == 1)
        {
            Star = 1;
            spells = _selectedViewModel.Meta.Star1;
        }
        if (_selectedStarItem.Star == 2)
        {
            Star = 2;
            spells = _selectedViewModel.Meta.Star2;
        }
        if (_selectedStarItem.Star == 3)
        {
            Star = 3;
            spells = _selectedViewModel.Meta.Star3;
        }
        if (_selectedStarItem.Star == 4)
        {
            Star = 4;
            spells = _selectedViewModel.Meta.Star4;
        }
        if (_selectedStarItem.Star == 5)
        {
            Star = 5;
            spells = _selectedViewModel.Meta.Star5;
        }
        if (_selectedStarItem.Star == 6)
        {
            Star = 6;
            spells = _selectedViewModel.Meta.Star6;
        }
        if (_selectedStarItem.Star == 7)
        {
            Star = 7;
            spells = _selectedViewModel.Meta.Star7;
        }

        // Each ByteItem gives a spell Id and a level V. Ids with no SpellObject in the meta table
        // are skipped, so SpellList can be shorter than the star's list. Each lookup scans the
        // whole spell table.
        foreach (var item in spells)
        {
            var spellMeta = Hope.Common.Meta.MetaTable<SpellObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
            if (spellMeta != null)
            {
                var svm = new Assets.Scripts.视图.AnimalSpellViewModel(item.Id);
                svm.Sprite = spellMeta.Icon;
                svm.Level = item.V;
                svm.ShowLevel = true;
                svm.ClickCommand = new DelegateCommand(() => OnClickSpellItem(svm));
                svm.UpdateSpellDesc();
                svm.ClickCommand = new DelegateCommand(() => OnClickSpell(svm));
                SpellList.Add(svm);
            }
        }
    }

    /// <summary>
    /// Sets UiState.SelectedAnimalSpell before calling Show, so the shared value already holds this
    /// spell when 视图_武将技能介绍 opens.
    /// </summary>
    void OnClickSpell(Assets.Scripts.视图.AnimalSpellViewModel svm)
    {
        UnityEngine.Debug.LogFormat("点击了技能 {0}", svm.Meta.Name);
        Assets.Scripts.UiState.SelectedAnimalSpell = svm;
        视图_武将技能介绍.Show();
    }

    void OnClickSpellItem(Assets.Scripts.视图.AnimalSpellViewModel svm)
    {
        Assets.Scripts.UiState.SelectedAnimalSpell = svm;
        视图_武将技能介绍.Show();
    }

    protected override void OnStart()
    {
    }

    /// <summary>
    /// One star tab. Star is the tab number that UpdateStarSpell matches against 0 to 7, and
    /// StarName is its label.
    /// </summary>
    public class StarItemViewModel : BindableObject
    {
        ICommand _clickCommand;
        bool _selected;
        byte _star;
        string _starName;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, false);
        }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value, false);
        }

        public byte Star
        {
            get => _star;
            set => SetProperty(ref _star, value, false);
        }

        public string StarName
        {
            get => _starName;
            set => SetProperty(ref _starName, value, false);
        }
    }

    /// <summary>
    /// The command's closure captures this vm, so each tab's click selects that tab.
    /// </summary>
    void AddStarItem(byte star, string starName)
    {
        var vm = new StarItemViewModel()
        {
            Star = star,
            Selected = false,
            StarName = starName,
        };

        vm.ClickCommand = new DelegateCommand(() => OnClickStarItem(vm));
        StarItemList.Add(vm);
    }

    StarItemViewModel _selectedStarItem;
    private CountryTypeCode _pageTab;

    /// <summary>
    /// Reads _selectedViewModel.Meta without a check, so an item must be selected first;
    /// OnClickItem sets it before calling this. GrowthMax is reset from the meta value, then raised
    /// by quality and tab: Heroic adds 1000 on tab 6 and 2000 on tab 7, and Elite adds 1000 on tab
    /// 7. For example, Heroic 15000 on tab 7 gives 17000, and Growth becomes "1.7".
    /// </summary>
    void OnClickStarItem(StarItemViewModel vm)
    {
        foreach (var item in StarItemList)
        {
            item.Selected = false;
        }

        _selectedStarItem = vm;
        _selectedStarItem.Selected = true;

        GrowthMax = _selectedViewModel.Meta.GrowthMax;

        if(_selectedViewModel.Meta.Quality == AnimalQualityTypeCode.Heroic)
        {
            if (vm.Star == 6)
            {
                GrowthMax += 1000;
            }

            if (vm.Star == 7)
            {
                GrowthMax += 2000;
            }
        }
        else if(_selectedViewModel.Meta.Quality == AnimalQualityTypeCode.Elite)
        {
            if(vm.Star == 7)
            {
                GrowthMax += 1000;
            }
        }

        // InvariantCulture keeps a dot as the decimal separator whatever the device locale.
        Growth = (GrowthMax / 10000f).ToString(CultureInfo.InvariantCulture);

        UpdateStarSpell();
    }

    protected override void OnShowStart()
    {
        // Every show reopens the Wei tab and so reselects its first item.
        ClickPageTab(CountryTypeCode.Wei.ToString());
    }

    protected override void OnShowFinished()
    {
    }

    protected override void OnHideStart()
    {
        // Clearing on hide means the items are rebuilt from the meta table on the next show.
        ViewModelList.Clear();
    }

    protected override void OnHideFinished()
    {
    }

    public CountryTypeCode PageTab
    {
        get => _pageTab;
        set => SetProperty(ref _pageTab, value);
    }

    /// <summary>
    /// A name that Enum.TryParse cannot parse falls back to Wei. The parse is case-sensitive and
    /// also accepts numeric strings, so "2" yields value 2 even if no member has that value.
    /// </summary>
    public void ClickPageTab(string tabName)
    {
        if (Enum.TryParse<CountryTypeCode>(tabName, out var page))
        {
            PageTab = page;
        }
        else
        {
            PageTab = CountryTypeCode.Wei;
        }

        ViewModelList.Clear();

        // Lists only enabled metas of the tab's country, highest Quality first.
        var newList = MetaTable<AnimalObject>.ItemList
            .Where(p => p.Country == PageTab && p.Enable)
            .OrderByDescending(p => p.Quality).ToList();

        foreach (var item in newList)
        {
            // Metas without a PrefabModel are logged and left out, because ItemViewModel reads
            // PrefabModel in its constructor.
            if (item.PrefabModel != null)
            {
                ItemViewModel vm = new ItemViewModel(item);
                ViewModelList.Add(vm);

                // The closure captures this vm, so clicking the row selects that item.
                vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("not found model meta {0}", item.AnimalName);
            }
        }

        // Selects the first general; an empty tab selects nothing.
        var vm1 = ViewModelList.FirstOrDefault();
        if (vm1 != null)
        {
            OnClickItem(vm1);
        }
    }
}
