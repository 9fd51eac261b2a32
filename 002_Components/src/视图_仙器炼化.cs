/*
 * Drives the artifact refining panel. Each time the view starts showing it sends a request. The
 * artifact-list reply rebuilds EquipmentList, restores or picks a selection, and sorts the list by
 * level. Selecting an item fills the source slot and looks up the next-level XQObject with the
 * same Style and Name; the item is then either marked as top tier or a requirements request is
 * sent. The requirements reply fills CanRefine, the two gain lists, and the owned amount, colored
 * against 高级炼化消耗 and 超级炼化消耗. 开始炼化 and 保存炼化属性 act on _selectedVm, and UiState.SelectedPropId
 * carries the selection across list refreshes.
 */
using Assets.Scripts;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class 视图_仙器炼化 : BaseViewModel<视图_仙器炼化>
{
    /// <summary>
    /// The item chosen by OnClickSelectItem. 开始炼化 and 保存炼化属性 do nothing while it is null, and
    /// nothing in this class sets it back to null.
    /// </summary>
    private ItemViewModel _selectedVm;

    private PropObject _targetProp;
    /// <summary>
    /// TextColor1 compares the owned amount against this cost. It is a public field, so Unity
    /// serializes it and an inspector value can replace the default of 10.
    /// </summary>
    public int 高级炼化消耗 = 10;
    private byte _luckAmount;
    private bool _useLuckProp;
    private bool _useSuperLuckProp;
    /// <summary>
    /// TextColor2 compares the owned amount against this cost, which defaults to 20; it is
    /// serializable like 高级炼化消耗.
    /// </summary>
    public int 超级炼化消耗 = 20;
    private bool _fullLevel;

    private string _spriteTarget;

    private string _sprite0;

    private string _sprite1;

    private string _sprite2;

    private string _label0;

    private string _label1;

    private string _label2;

    private string _labelTarget;

    private ICommand _clickCommand0;

    private ICommand _clickCommand1;

    private ICommand _clickCommand2;

    private ICommand _clickTargetCommand;

    private ICommand _clickBTCommand;

    private ICommand _clickPriceCommand;

    private ICommand _closeBelowCommand;
    private ICommand _submitCommand;

    /// <summary>
    /// Records which material slot (1 or 2) last opened the panel below; it starts at 1.
    /// </summary>
    private byte _currentSlotId = 1;

    /// <summary>
    /// Both listeners are removed in OnDisable with the same method groups, so replies are handled
    /// only while the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.道具_获取可炼化仙器列表,
            On道具_获取可炼化仙器列表);
        NetworkFactory.AddSubEventListener(SubEventCode.仙器_炼化需求,
            On仙器_获取炼化需求);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_获取可炼化仙器列表,
            On道具_获取可炼化仙器列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.仙器_炼化需求,
            On仙器_获取炼化需求);
    }

    /// <summary>
    /// Rebuilds the requirement state from the reply. Key 1 says whether refining is allowed, key 2
    /// is the owned amount, and keys 3 and 4 are IntItem id/value lists for the current and the
    /// unsaved gains.
    /// </summary>
    private void On仙器_获取炼化需求(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out bool canRefine);
        GameUtils.TryReadDic(response.Parameters, 2, out int realAmount);
        GameUtils.TryReadDic(response.Parameters, 3, out IList gainIds);
        GameUtils.TryReadDic(response.Parameters, 4, out IList unsavedIds);


        CanRefine = canRefine;
        // Flags and lists are reset first, so a reply with missing or empty lists leaves nothing
        // from a previously selected item on screen.
        HasUnsaved = false;
        RefineGain.Clear();
        UnsavedGain.Clear();

        if (gainIds != null && gainIds.Count > 0)
        {
            foreach (IntItem item in gainIds)
            {
                // Each id is looked up in the GainObject table, and ids with no entry are logged
                // and skipped. RefineGain can therefore hold fewer rows than the reply sent.
                var gain = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
                if (gain == null)
                {
                    Debug.LogErrorFormat("炼化属性不存在 " + item.Id);
                    continue;
                }

                // ToPanelString turns the raw value item.V into display text shown beside the gain
                // name.
                RefineGain.Add(new GainItemViewModel(gain.Name, gain.ToPanelString(item.V)));
            }
        }

        if (unsavedIds != null && unsavedIds.Count > 0)
        {
            // HasUnsaved becomes true as soon as the list is non-empty, even if every id in it is
            // later skipped for lacking a table entry.
            HasUnsaved = true;
            foreach (IntItem item in unsavedIds)
            {
                var gain = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
                if (gain == null)
                {
                    Debug.LogErrorFormat("炼化属性不存在 " + item.Id);
                    continue;
                }

                UnsavedGain.Add(new GainItemViewModel(gain.Name, gain.ToPanelString(item.V)));
            }
        }


        RealAmount1 = realAmount;
        // Green means the owned amount reaches the cost. With costs of 10 and 20, a realAmount of
        // 15 makes TextColor1 green and TextColor2 red, and 20 makes both green.
        if (RealAmount1 >= 高级炼化消耗)
        {
            TextColor1 = Color.green;
        }
        else
        {
            TextColor1 = Color.red;
        }

        if (RealAmount1 >= 超级炼化消耗)
        {
            TextColor2 = Color.green;
        }
        else
        {
            TextColor2 = Color.red;
        }
    }

    /// <summary>
    /// Key 1 holds the artifact list, each entry a dictionary of instance id (key 1) and prop type
    /// id (key 2). Key 2 holds a server-chosen selection and key 3 the luck amount.
    /// </summary>
    private void On道具_获取可炼化仙器列表(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList xqs);
        GameUtils.TryReadDic(response.Parameters, 2, out ObjectId selectedId);
        GameUtils.TryReadDic(response.Parameters, 3, out byte luckAmount);

        LuckAmount = luckAmount;

        EquipmentList.Clear();
        foreach (Dictionary<byte, object> item in xqs)
        {
            GameUtils.TryReadDic(item, 1, out ObjectId id);
            GameUtils.TryReadDic(item, 2, out short propTypeId);

            // Entries whose prop type id has no XQObject row are left out of EquipmentList.
            XQObject meta = MetaTable<XQObject>.ItemList.FirstOrDefault(p => p.PropTypeId == propTypeId);
            if (meta != null)
            {
                ItemViewModel vm = new ItemViewModel(id, meta);
                // vm and meta are declared inside the loop, so each entry's commands capture that
                // entry's own item and row.
                vm.SelectCommand = new DelegateCommand(() => { OnClickSelectItem(vm); });
                vm.ClickCommand = new DelegateCommand(() =>
                {
                    视图_道具实例详情.Show(vm.Id, MetaTable<PropObject>.ItemList.FirstOrDefault(p=>p.Id== meta.PropTypeId));
                });
                EquipmentList.Add(vm);
            }
        }

        // A non-empty id from the server replaces the remembered selection; an empty one keeps
        // whatever UiState already holds.
        if (selectedId != ObjectId.Empty)
        {
            UiState.SelectedPropId = selectedId;
        }

        if (UiState.SelectedPropId != ObjectId.Empty)
        {
            // If the remembered id is no longer listed, the first entry in reply order is selected
            // instead. When no id is remembered, nothing is selected.
            var itemVm = EquipmentList.FirstOrDefault(p => p.Id == UiState.SelectedPropId)
                         ?? EquipmentList.FirstOrDefault();
            if (itemVm != null) OnClickSelectItem(itemVm);
        }

        ShowBelowEquip = false;


        // The sort runs after the selection, so the fallback above picks by reply order, not by
        // level. The list ends up descending by Level: levels 1, 5, 3 become 5, 3, 1.
        EquipmentList.Sort((x, y) => y.Meta.Level.CompareTo(x.Meta.Level));
    }

    /// <summary>
    /// Makes vm the only selected entry and stores its id in UiState so the next list refresh
    /// reselects it. It then fills slot 0, tells the server which item is being viewed, and
    /// resolves the next tier.
    /// </summary>
    private void OnClickSelectItem(ItemViewModel vm)
    {
        foreach (ItemViewModel item in EquipmentList)
        {
            item.Selected = false;
        }

        vm.Selected = true;
        _selectedVm = vm;

        UiState.SelectedPropId = _selectedVm.Id;

        Sprite0 = vm.Meta.Icon;
        Label0 = vm.Meta.DisplayName;
        // Slot 0's click opens the instance details of this selected item, looked up through
        // OnClickEquipment.
        ClickCommand0 =new DelegateCommand(()=>
        {
            OnClickEquipment(vm.Id, vm.Meta.PropTypeId);
        });
        // Both material slots go back to not ready whenever the selection changes.
        SlotReady1 = false;
        SlotReady2 = false;

        NetworkFactory.SendOperationEvent(OperationEventCode.查看选中的仙器,
            vm.Id);
        if (_selectedVm == null)
            return;

        // The next tier is the row with the same Style and Name and a Level one higher. For
        // example, a Level 3 item looks for Level 4 of the same Name and Style.
        XQObject next = MetaTable<XQObject>.ItemList.FirstOrDefault(p =>
            p.Style == _selectedVm.Meta.Style && p.Name == _selectedVm.Meta.Name &&
            p.Level == _selectedVm.Meta.Level + 1);

        // At the top tier there is no next entry: the target and need fields are cleared and the
        // requirements request is not sent.
        if (next == null)
        {
            FullLevel = true;
            _targetProp = null;
            SpriteTarget = null;
            LabelTarget = null;
            CanRefine = false;
            HasUnsaved = false;
            RefineGain.Clear();
            UnsavedGain.Clear();
            return;
        }
        FullLevel = false;

        // Looked up by the next tier's prop type id; this is null when no PropObject matches.
        _targetProp = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == next.PropTypeId);

        SpriteTarget = next.Icon;
        LabelTarget = next.DisplayName;

        // The requirements request is sent only after a next tier is found and the target slot is
        // filled.
        NetworkFactory.SendOperationEvent(OperationEventCode.获取仙器炼化需求,
            vm.Id);
    }

    /// <summary>
    /// Opens instance details only when a PropObject matches propId; otherwise the click does
    /// nothing.
    /// </summary>
    private void OnClickEquipment(ObjectId id, short propId)
    {
        var prop = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propId);
        if (prop == null)
            return;

        视图_道具实例详情.Show(id, prop);
    }

    /// <summary>
    /// ClickPropMeta2 is built once at start and opens the static details of the PropObject whose
    /// Name equals the literal. If none matches, FirstOrDefault yields null and that null is passed
    /// to Show.
    /// </summary>
    protected override void OnStart()
    {
        ClickPropMeta2=new DelegateCommand(()=>
        {
            视图_道具静态详情.Show(MetaTable<PropObject>.ItemList.FirstOrDefault(p=>p.Name=="高级九彩云龙珠"));
        });
    }

    /// <summary>
    /// Sends the selected artifact and the mode: false = normal, true = superior. Nothing is
    /// sent until an item has been picked.
    /// </summary>
    public void 开始炼化()
    {
        if (_selectedVm == null)
        {
            return;
        }
        NetworkFactory.SendOperationEvent(OperationEventCode.开始炼化仙器,
            _selectedVm.Id, EnhanceRefine);
    }

    /// <summary>
    /// Sends only the selected item's id. This class registers no listener for a reply to this
    /// request.
    /// </summary>
    public void 保存炼化属性()
    {
        if (_selectedVm == null)
        {
            return;
        }
        NetworkFactory.SendOperationEvent(OperationEventCode.保存炼化属性,
           _selectedVm.Id);
    }

    /// <summary>
    /// Slots 1 and 2 both open the same panel below, differing only in the recorded _currentSlotId.
    /// </summary>
    private void OnClickCommand1()
    {
        _currentSlotId = 1;
        ShowBelowEquip = true;
    }

    private void OnClickCommand2()
    {
        _currentSlotId = 2;
        ShowBelowEquip = true;
    }

    /// <summary>
    /// The two luck toggles exclude each other: turning one on forces the other off. With
    /// UseLuckProp on, OnClickSuperLuckCommand turns it off and UseSuperLuckProp on, and clicking
    /// the same toggle twice turns it on, then off.
    /// </summary>
    public void OnClickLuckCommand()
    {
        UseSuperLuckProp = false;

        UseLuckProp = !UseLuckProp;
    }

    public void OnClickSuperLuckCommand()
    {
        UseLuckProp = false;

        UseSuperLuckProp = !UseSuperLuckProp;
    }

    /// <summary>
    /// The panel below is also closed on every list refresh.
    /// </summary>
    private void OnClickCloseBelowCommand()
    {
        ShowBelowEquip = false;
    }

    /// <summary>
    /// This request is sent on every show. EquipmentList is rebuilt only when the 道具_获取可炼化仙器列表
    /// event arrives.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.获取可炼化火凤羽);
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
    /// Set from key 3 of the list reply.
    /// </summary>
    public byte LuckAmount
    {
        get { return _luckAmount; }
        set { SetProperty(ref _luckAmount, value, "LuckAmount"); }
    }

    public bool UseLuckProp
    {
        get { return _useLuckProp; }
        set { SetProperty(ref _useLuckProp, value, "UseLuckProp"); }
    }

    public bool UseSuperLuckProp
    {
        get { return _useSuperLuckProp; }
        set { SetProperty(ref _useSuperLuckProp, value, "UseSuperLuckProp"); }
    }

    public bool FullLevel
    {
        get { return _fullLevel; }
        set { SetProperty(ref _fullLevel, value, "FullLevel"); }
    }

    public string SpriteTarget
    {
        get { return _spriteTarget; }
        set { SetProperty(ref _spriteTarget, value, "SpriteTarget"); }
    }

    /// <summary>
    /// Refilled by the list reply and sorted by Level, descending, after each refill.
    /// </summary>
    public ObservableList<ItemViewModel> EquipmentList { get; set; } = new ObservableList<ItemViewModel>();

    public string Sprite0
    {
        get { return _sprite0; }
        set { SetProperty(ref _sprite0, value, "Sprite0"); }
    }

    public string Sprite1
    {
        get { return _sprite1; }
        set { SetProperty(ref _sprite1, value, "Sprite1"); }
    }

    public string Sprite2
    {
        get { return _sprite2; }
        set { SetProperty(ref _sprite2, value, "Sprite2"); }
    }

    public string Label0
    {
        get { return _label0; }
        set { SetProperty(ref _label0, value, "Label0"); }
    }

    public string Label1
    {
        get { return _label1; }
        set { SetProperty(ref _label1, value, "Label1"); }
    }

    public string Label2
    {
        get { return _label2; }
        set { SetProperty(ref _label2, value, "Label2"); }
    }


    public string LabelTarget
    {
        get { return _labelTarget; }
        set { SetProperty(ref _labelTarget, value, "LabelTarget"); }
    }

    /// <summary>
    /// Filled from keys 3 and 4 of the requirements reply, rebuilt on each reply, and cleared when
    /// the selected item has no next tier.
    /// </summary>
    public ObservableList<GainItemViewModel> RefineGain { get; set; } = new ObservableList<GainItemViewModel>();
    public ObservableList<GainItemViewModel> UnsavedGain { get; set; } = new ObservableList<GainItemViewModel>();

    public ICommand ClickCommand0
    {
        get { return _clickCommand0; }
        set { SetProperty(ref _clickCommand0, value, "ClickCommand0"); }
    }

    public ICommand ClickCommand1
    {
        get { return _clickCommand1; }
        set { SetProperty(ref _clickCommand1, value, "ClickCommand1"); }
    }

    public ICommand ClickCommand2
    {
        get { return _clickCommand2; }
        set { SetProperty(ref _clickCommand2, value, "ClickCommand2"); }
    }

    public ICommand ClickTargetCommand
    {
        get { return _clickTargetCommand; }
        set { SetProperty(ref _clickTargetCommand, value, "ClickTargetCommand"); }
    }

    public ICommand ClickBTCommand
    {
        get { return _clickBTCommand; }
        set { SetProperty(ref _clickBTCommand, value, "ClickBTCommand"); }
    }

    public ICommand ClickPriceCommand
    {
        get { return _clickPriceCommand; }
        set { SetProperty(ref _clickPriceCommand, value, "ClickPriceCommand"); }
    }

    public ICommand CloseBelowCommand
    {
        get { return _closeBelowCommand; }
        set { SetProperty(ref _closeBelowCommand, value, "CloseBelowCommand"); }
    }
    public ICommand SubmitCommand
    {
        get { return _submitCommand; }
        set { SetProperty(ref _submitCommand, value, "SubmitCommand"); }
    }

    private bool _slotReady1;

    public bool SlotReady1
    {
        get { return _slotReady1; }
        set { SetProperty(ref _slotReady1, value, "SlotReady1"); }
    }

    private bool _slotReady2;

    public bool SlotReady2
    {
        get { return _slotReady2; }
        set { SetProperty(ref _slotReady2, value, "SlotReady2"); }
    }

    private bool _showBelowEquip;

    public bool ShowBelowEquip
    {
        get { return _showBelowEquip; }
        set { SetProperty(ref _showBelowEquip, value, "ShowBelowEquip"); }
    }

    /// <summary>
    /// Sets the mode that 开始炼化 sends to false.
    /// </summary>
    public void 设置高级炼化()
    {
        EnhanceRefine = false;
    }

    /// <summary>
    /// Sets the mode that 开始炼化 sends to true.
    /// </summary>
    public void 设置超级炼化()
    {
        EnhanceRefine = true;
    }

    private bool _enhanceRefine;
    public bool EnhanceRefine
    {
        get { return _enhanceRefine; }
        set { SetProperty(ref _enhanceRefine, value, "EnhanceRefine"); }
    }

    private ICommand _clickPropMeta1;
    public ICommand ClickPropMeta1
    {
        get { return _clickPropMeta1; }
        set { SetProperty(ref _clickPropMeta1, value, "ClickPropMeta1"); }
    }
    private ICommand _clickPropMeta2;
    public ICommand ClickPropMeta2
    {
        get { return _clickPropMeta2; }
        set { SetProperty(ref _clickPropMeta2, value, "ClickPropMeta2"); }
    }

    private Color _textColor1;
    public Color TextColor1
    {
        get { return _textColor1; }
        set { SetProperty(ref _textColor1, value, "TextColor1"); }
    }

    private Color _textColor2;
    public Color TextColor2
    {
        get { return _textColor2; }
        set { SetProperty(ref _textColor2, value, "TextColor2"); }
    }

    private int _realAmount1;

    /// <summary>
    /// Owned amount from key 2 of the requirements reply; it is compared against both costs to pick
    /// TextColor1 and TextColor2.
    /// </summary>
    public int RealAmount1
    {
        get { return _realAmount1; }
        set { SetProperty(ref _realAmount1, value, "RealAmount1"); }
    }

    /// <summary>
    /// One list entry: the instance ObjectId plus its XQObject row. Label, Name and Sprite are
    /// copied from the row at construction, while Meta is kept for the tier lookup and the level
    /// sort.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public XQObject Meta;
        private ObjectId _id;
        private string _name;
        private string _sprite;
        private string _label;
        private ICommand _clickCommand;
        private ICommand _selectCommand;
        private bool _selected;

        public ItemViewModel(ObjectId id, XQObject meta)
        {
            Id = id;
            Meta = meta;
            Label = meta.DisplayName;
            Name = meta.Name;
            Sprite = meta.Icon;
        }

        public ObjectId Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, "Id", false); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, "Name", false); }
        }

        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value, "Sprite", false); }
        }

        public string Label
        {
            get { return _label; }
            set { SetProperty(ref _label, value, "Label", false); }
        }

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value, "ClickCommand", false); }
        }

        public ICommand SelectCommand
        {
            get { return _selectCommand; }
            set { SetProperty(ref _selectCommand, value, "SelectCommand", false); }
        }

        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value, "Selected", false); }
        }
    }

    /// <summary>
    /// A display row pairing a gain name with its value already formatted by ToPanelString.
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
            get { return _name; }
            set { SetProperty(ref _name, value, "Name", false); }
        }

        public string GainValue
        {
            get { return _gainValue; }
            set { SetProperty(ref _gainValue, value, "GainValue", false); }
        }
    }

    private XQObject _meta;

    /// <summary>
    /// Copies the row's type id, level, name and icon into the outer bindable properties and clears
    /// HasUnsaved. A null meta throws NullReferenceException at the first field read.
    /// </summary>
    public void SetMeta(XQObject meta)
    {
        _meta = meta;
        Id = _meta.PropTypeId;
        Level = _meta.Level;
        Name = _meta.Name;
        Sprite = _meta.Icon;
        HasUnsaved = false;
    }

    int _id;

    /// <summary>
    /// An int prop type id set by SetMeta, unlike ItemViewModel.Id, which is an instance ObjectId.
    /// </summary>
    public int Id
    {
        get { return _id; }
        set { SetProperty(ref _id, value, "Id"); }
    }

    private int _targetGold;

    public int TargetGold
    {
        get { return _targetGold; }
        set { SetProperty(ref _targetGold, value, "TargetGold"); }
    }

    private Color _goldColor;

    public Color GoldColor
    {
        get { return _goldColor; }
        set { SetProperty(ref _goldColor, value, "GoldColor"); }
    }

    private bool _selected;

    public bool Selected
    {
        get { return _selected; }
        set { SetProperty(ref _selected, value, "Selected"); }
    }

    private int _level;

    public int Level
    {
        get { return _level; }
        set { SetProperty(ref _level, value, "Level"); }
    }

    private int _nextLevel;

    public int NextLevel
    {
        get { return _nextLevel; }
        set { SetProperty(ref _nextLevel, value, "NextLevel"); }
    }

    private string _name;

    public string Name
    {
        get { return _name; }
        set { SetProperty(ref _name, value, "Name"); }
    }

    private string _sprite;

    public string Sprite
    {
        get { return _sprite; }
        set { SetProperty(ref _sprite, value, "Sprite"); }
    }

    private ICommand _clickCommand;

    public ICommand ClickCommand
    {
        get { return _clickCommand; }
        set { SetProperty(ref _clickCommand, value, "ClickCommand"); }
    }

    private ICommand _clickEquipmentMeta;

    public ICommand ClickEquipmentMeta
    {
        get { return _clickEquipmentMeta; }
        set { SetProperty(ref _clickEquipmentMeta, value, "ClickEquipmentMeta"); }
    }

    private bool _canRefine;

    /// <summary>
    /// Set from key 1 of the requirements reply, and forced false at top tier, where no request is
    /// sent.
    /// </summary>
    public bool CanRefine
    {
        get { return _canRefine; }
        set { SetProperty(ref _canRefine, value, "CanRefine"); }
    }

    private bool _hasUnsaved;

    /// <summary>
    /// True only while the last requirements reply carried a non-empty unsaved list; selection at
    /// top tier and SetMeta both clear it.
    /// </summary>
    public bool HasUnsaved
    {
        get { return _hasUnsaved; }
        set { SetProperty(ref _hasUnsaved, value, "HasUnsaved"); }
    }
}
