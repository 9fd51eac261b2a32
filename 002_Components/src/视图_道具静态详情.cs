/*
 * Shows a detail panel for one item or equipment definition by filling bindable properties on the
 * shared Instance from metadata records. Show fills name, description, icon and category from a
 * PropObject, and adds one FromItemList row per source entry. Clicking a row sends an Item
 * operation event with that source code and the item id, then hides the panel. ShowAnimalEquipment
 * and ShowPlayerEquipment fill the same fields from an EquipmentObject and build BaseGain rows
 * from gain ids resolved against GainObject metadata. Each entry point clears both lists before
 * refilling them, so rows from the previously shown item never remain. UseProp and DeleteProp send
 * a Prop operation carrying _id and an action byte, then hide the view.
 */
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Linq;

public class 视图_道具静态详情 : BaseViewModel<视图_道具静态详情>
{
    /// <summary>
    /// Gain rows of name and value; only the two equipment entry points add to it, and Show leaves
    /// it empty.
    /// </summary>
    public ObservableList<GainItemViewModel> BaseGain { get; set; } = new ObservableList<GainItemViewModel>();
    /// <summary>
    /// One gain row; SetProperty raises change notification so bound controls refresh when Name or
    /// GainValue change.
    /// </summary>
    public class GainItemViewModel : BindableObject
    {
        private string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, nameof(Name));
        }

        private int _gainValue;

        public int GainValue
        {
            get => _gainValue;
            set => SetProperty(ref _gainValue, value, nameof(GainValue));
        }

        public GainItemViewModel(string name, int v)
        {
            Name = name;
            GainValue = v;
        }
    }
    public ObservableList<PropFromItemViewModel> FromItemList { get; set; } = new ObservableList<PropFromItemViewModel>();

    /// <summary>
    /// One source entry; PropMeta is kept so the click handler can send the owning item's Id
    /// alongside FromCode.
    /// </summary>
    public class PropFromItemViewModel : BindableObject
    {
        public PropObject PropMeta;

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, nameof(ClickCommand));
        }
        private PropFromCode _fromCode;

        public PropFromCode FromCode { 
            get => _fromCode;
            set => SetProperty(ref _fromCode, value, nameof(FromCode)); 
        }

        private string _sprite;
        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, nameof(Sprite));
        }

        /// <summary>
        /// ClickCommand is not set here; Show assigns it after construction because the command's
        /// lambda needs the finished instance.
        /// </summary>
        public PropFromItemViewModel(PropFromItem item, PropObject propMeta)
        {
            FromCode = item.FromCode;
            Sprite = item.Icon;
            PropMeta = propMeta;
        }
    }
    /// <summary>
    /// Shown until a Show call overwrites it with meta.Category1 or the equipment methods overwrite
    /// it with their own literal.
    /// </summary>
    private string _category = "物品";
    public string Category
    {
        get => _category;
        set => SetProperty(ref _category, value, nameof(Category));
    }

    private bool _showFromList;
    private string _propName;
    private string _propDesc;
    private bool _showEquipment;
    private string _sprite;
    /// <summary>
    /// Sent as the first parameter of both Prop operations below.
    /// </summary>
    private ObjectId _id;

    protected override void OnStart()
    {

    }

    protected override void OnShowStart()
    {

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

    public string PropName
    {
        get => _propName;
        set => SetProperty(ref _propName, value, nameof(PropName));
    }

    public string PropDesc
    {
        get => _propDesc;
        set => SetProperty(ref _propDesc, value, nameof(PropDesc));
    }

    public bool ShowEquipment
    {
        get => _showEquipment;
        set => SetProperty(ref _showEquipment, value, nameof(ShowEquipment));
    }

    public bool ShowFromList
    {
        get => _showFromList;
        set => SetProperty(ref _showFromList, value, nameof(ShowFromList));
    }

    public string Sprite
    {
        get => _sprite;
        set => SetProperty(ref _sprite, value, nameof(Sprite));
    }

    /// <summary>
    /// Sends action byte 1 and hides the panel at once, without waiting for any server reply;
    /// DeleteProp does the same with byte 11.
    /// </summary>
    public void UseProp()
    {
        NetworkFactory.SendOperation(OperationCode.Prop,new object[] { _id, (byte)1});
        View.Hide();
    }

    public void DeleteProp()
    {
        NetworkFactory.SendOperation(OperationCode.Prop, new object[] { _id, (byte)11 });
        View.Hide();
    }
    /// <summary>
    /// The enum is cast to int and matched against PropObject.Id; if no record matches,
    /// FirstOrDefault yields null and Show returns without opening the panel.
    /// </summary>
    public static void ShowByPropType(PropType propType)
    {
        Show(MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == (int)propType));
    }
    /// <summary>
    /// A null meta returns before the view is shown, so nothing on screen changes.
    /// </summary>
    public static void Show(PropObject meta)
    {
        if (meta == null)
        {
            return;
        }
        Instance.View.Show();
        Instance.PropName = meta.DisplayName;
        Instance.PropDesc = meta.Desc;
        Instance.Sprite = meta.Icon;
        // Forced false because BaseGain is emptied just below and plain items carry no gain rows.
        Instance.ShowEquipment = false;
        Instance.BaseGain.Clear();
        Instance.FromItemList.Clear();

        foreach (var item in meta.FromItems)
        {
            PropFromItemViewModel vm = new PropFromItemViewModel(item, meta);
            // vm is declared inside the loop, so each command captures its own row rather than the
            // last one.
            vm.ClickCommand = new DelegateCommand(() =>
            {
                OnClickFromItem(vm);
            });
            Instance.FromItemList.Add(vm);
        }

        // The source list is shown only when at least one row was added, e.g. an item with zero
        // FromItems hides it.
        if (Instance.FromItemList.Count > 0)
        {
            Instance.ShowFromList = true;
        }
        else
        {
            Instance.ShowFromList = false;
        }
        Instance.Category = meta.Category1;
    }
    public static void ShowAnimalEquipment(EquipmentObject meta)
    {
        if (meta == null)
        {
            return;
        }
        Instance.View.Show();
        Instance.PropName = meta.Name;
        Instance.PropDesc = meta.Desc;
        Instance.Sprite = meta.Icon;
        Instance.BaseGain.Clear();
        Instance.FromItemList.Clear();
        Instance.Category = "普通装备";
        // Gain ids with no GainObject record are skipped; with gain ids 3 and 9 where only 3
        // exists, one row is added and ShowEquipment becomes true.
        foreach (IntItem item in meta.AnimalBaseGain)
        {
            GainObject gain = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
            if (gain == null)
            {
                continue;
            }
            GainItemViewModel gainVM = new GainItemViewModel(gain.Name,item.V);
            Instance.BaseGain.Add(gainVM);
        }
        if(Instance.BaseGain.Count > 0)
        {
            Instance.ShowEquipment = true;
        }
        else
        {
            Instance.ShowEquipment = false;
        }
    }

    /// <summary>
    /// Same flow as ShowAnimalEquipment, but gains come from PlayerBaseGain instead of
    /// AnimalBaseGain.
    /// </summary>
    public static void ShowPlayerEquipment(EquipmentObject meta)
    {
        if (meta == null)
        {
            return;
        }
        Instance.View.Show();
        Instance.PropName = meta.Name;
        Instance.PropDesc = meta.Desc;
        Instance.Sprite = meta.Icon;
        Instance.BaseGain.Clear();
        Instance.FromItemList.Clear();
        Instance.Category = "普通装备";
        foreach (IntItem item in meta.PlayerBaseGain)
        {
            GainObject gain = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
            if (gain == null)
            {
                continue;
            }
            GainItemViewModel gainVM = new GainItemViewModel(gain.Name, item.V);
            Instance.BaseGain.Add(gainVM);
        }
        if (Instance.BaseGain.Count > 0)
        {
            Instance.ShowEquipment = true;
        }
        else
        {
            Instance.ShowEquipment = false;
        }
    }

    /// <summary>
    /// FromCode is sent as a byte together with the item's Id, and the detail panel closes right
    /// after sending.
    /// </summary>
    private static void OnClickFromItem(PropFromItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Item, new object[] { (byte)vm.FromCode, vm.PropMeta.Id });
        Instance.View.Hide();
    }
}
