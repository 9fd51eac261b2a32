/*
 * Drives the weapon-refining panel: it asks the server for the refinable weapons, lists them, and
 * picks a weapon for refining. Opening the panel requests the list. On神兵_获取可炼化神兵列表 builds
 * EquipmentList and selects a weapon through OnClickSelectItem. Selecting a weapon fills slot 0
 * and the next-level target, then requests the refine needs. On神兵_获取炼化需求 fills the gain lists and
 * colours the two costs. The chosen weapon is kept in _selectedVm and UiState.SelectedPropId, and
 * 开始炼化 and 保存炼化属性 send requests against it. Nothing is sent from those two until a selection
 * exists.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using ExitGames.Client.Photon;
using Peppermint.DataBinding;

using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using Hope.Common.Model;


using MongoDB.Bson;
using Assets.Scripts;


public class 视图_神兵炼化 : BaseViewModel<视图_神兵炼化>
{

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the server handlers active only while
    /// this component is enabled, so a hidden panel does not rebuild its lists.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.道具_获取可炼化神兵列表, On道具_获取可炼化神兵列表);
        NetworkFactory.AddSubEventListener(SubEventCode.神兵_获取炼化需求, On神兵_获取炼化需求);
    }
    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_获取可炼化神兵列表, On道具_获取可炼化神兵列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.神兵_获取炼化需求, On神兵_获取炼化需求);
    }

    /// <summary>
    /// Fills the refine needs for the selected weapon. Key 1 is whether refining is allowed, key 2
    /// the owned material amount, key 3 the current gains, and key 4 the unsaved gains. Each list
    /// entry is an IntItem whose Id is matched against GainObject and whose V is formatted by
    /// ToPanelString.
    /// </summary>
    void On神兵_获取炼化需求(EventData response)
    {
        bool canRefine;
        // The TryReadDic return values for keys 1 and 2 are not checked, so whatever the out
        // parameter receives is used as is.
        response.Parameters.TryReadDic(1, out canRefine);

        int realAmount;
        response.Parameters.TryReadDic(2, out realAmount);

        CanRefine = canRefine;

        // Reset first so that HasUnsaved is true only when this response carries a non-empty key 4
        // list.
        HasUnsaved = false;

        // Both lists are cleared before refilling, so each response replaces the shown gains
        // instead of adding to them.
        RefineGain.Clear();
        UnsavedGain.Clear();

        IList refineGain;
        if (response.Parameters.TryReadDic(3, out refineGain) && refineGain != null && refineGain.Count > 0)
        {
            foreach (IntItem item in refineGain)
            {
                var idx = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
                if (idx == null)
                {
                    // An Id with no GainObject row is logged and skipped, so a row can be shorter
                    // than the server list.
                    UnityEngine.Debug.LogErrorFormat("炼化属性不存在 " + item.Id);
                    continue;
                }
                RefineGain.Add(new GainItemViewModel(idx.Name, idx.ToPanelString(item.V)));
            }
        }

        IList unsavedGain;
        if (response.Parameters.TryReadDic(4, out unsavedGain) && unsavedGain != null && unsavedGain.Count > 0)
        {
            // Set as soon as key 4 holds entries, even if every entry is later skipped for a
            // missing GainObject.
            HasUnsaved = true;
            foreach (IntItem item in unsavedGain)
            {
                var idx = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
                if (idx == null)
                {
                    UnityEngine.Debug.LogErrorFormat("炼化属性不存在 " + item.Id);
                    continue;
                }
                UnsavedGain.Add(new GainItemViewModel(idx.Name, idx.ToPanelString(item.V)));
            }
        }


        RealAmount1 = realAmount;

        // Each cost turns green when the amount reaches it. For example, an amount of 15 gives
        // green for the advanced cost of 10 (15 >= 10) and red for the super cost of 20 (15 < 20).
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
    /// Rebuilds the weapon list from the server. Key 1 is a list of dictionaries, each with an
    /// instance id under 1 and a prop type under 2. Key 2 is an optional weapon for the server to
    /// select, and key 3 is the luck amount.
    /// </summary>
    void On道具_获取可炼化神兵列表(EventData response)
    {

        IList list;
        if (!response.Parameters.TryReadDic(1, out list) || list == null)
            list = new List<object>();
        ObjectId id;
        response.Parameters.TryReadDic(2, out id);
        byte luckAmount;
        response.Parameters.TryReadDic(3, out luckAmount);
        LuckAmount = luckAmount;

        EquipmentList.Clear();
        // A missing key 1 reads as an empty list.
        foreach (Dictionary<byte, object> item in list)
        {
            ObjectId gid;
            item.TryReadDic(1, out gid);

            short propId;
            item.TryReadDic(2, out propId);

            var meta = MetaTable<SBObject>.ItemList.FirstOrDefault(p => p.PropTypeId == propId);
            // Weapons whose prop type has no SBObject row are left out of the list entirely.
            if (meta == null) continue;

            var vm = new ItemViewModel(gid, meta);
            // Each closure captures its own vm. SelectCommand runs the same selection path as the
            // automatic pick below, and ClickCommand opens the instance detail for that weapon.
            vm.SelectCommand = new DelegateCommand(() =>
            {
                OnClickSelectItem(vm);
            });
            vm.ClickCommand = new DelegateCommand(() =>
            {
                视图_道具实例详情.Show(vm.Id, MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == meta.PropTypeId), ObjectId.Empty, true);
            });
            EquipmentList.Add(vm);
        }

        // A non-empty id from the server overrides the remembered selection.
        if (id != ObjectId.Empty)
        {
            UiState.SelectedPropId = id;
        }

        // If the remembered weapon is no longer listed, the first entry is selected instead. An
        // empty list selects nothing and leaves _selectedVm unchanged.
        if (UiState.SelectedPropId != ObjectId.Empty)
        {
            var x = EquipmentList.FirstOrDefault(p => p.Id == UiState.SelectedPropId);
            if (x == null)
            {
                x = EquipmentList.FirstOrDefault();
            }
            if (x != null)
            {
                OnClickSelectItem(x);
            }
        }

        ShowBelowEquip = false;
        // The list is sorted highest level first after selecting. The Selected flag lives on each
        // item, so it moves with its item.
        EquipmentList.Sort((x, y) => y.Meta.Level.CompareTo(x.Meta.Level));

    }
    public ObservableList<ItemViewModel> EquipmentList { get; set; } = new ObservableList<ItemViewModel>();


    public ObservableList<GainItemViewModel> RefineGain { get; set; } = new ObservableList<GainItemViewModel>();

    public ObservableList<GainItemViewModel> UnsavedGain { get; set; } = new ObservableList<GainItemViewModel>();

    /// <summary>
    /// Set only by OnClickSelectItem. While null, 开始炼化 and 保存炼化属性 send nothing.
    /// </summary>
    ItemViewModel _selectedVm;
    /// <summary>
    /// The PropObject of the next-level weapon, or null at top level.
    /// </summary>
    PropObject _targetProp;

    byte _luckAmount;
    public byte LuckAmount
    {
        get { return _luckAmount; }
        set { SetProperty(ref _luckAmount, value); }
    }

    bool _useLuckProp;
    public bool UseLuckProp
    {
        get { return _useLuckProp; }
        set
        {
            SetProperty(ref _useLuckProp, value);
        }
    }

    bool _useSuperLuckProp;
    public bool UseSuperLuckProp
    {
        get { return _useSuperLuckProp; }
        set
        {
            SetProperty(ref _useSuperLuckProp, value);
        }
    }

    bool _fullLevel;
    public bool FullLevel
    {
        get { return _fullLevel; }
        set { SetProperty(ref _fullLevel, value); }
    }


    string _spriteTarget;
    public string SpriteTarget
    {
        get { return _spriteTarget; }
        set { SetProperty(ref _spriteTarget, value); }
    }

    string _sprite0;
    public string Sprite0
    {
        get { return _sprite0; }
        set { SetProperty(ref _sprite0, value); }
    }

    string _sprite1;
    public string Sprite1
    {
        get { return _sprite1; }
        set { SetProperty(ref _sprite1, value); }
    }

    string _sprite2;
    public string Sprite2
    {
        get { return _sprite2; }
        set { SetProperty(ref _sprite2, value); }
    }

    string _label0;
    public string Label0
    {
        get { return _label0; }
        set { SetProperty(ref _label0, value); }
    }

    string _label1;
    public string Label1
    {
        get { return _label1; }
        set { SetProperty(ref _label1, value); }
    }

    string _label2;
    public string Label2
    {
        get { return _label2; }
        set { SetProperty(ref _label2, value); }
    }

    string _labelTarget;
    public string LabelTarget
    {
        get { return _labelTarget; }
        set { SetProperty(ref _labelTarget, value); }
    }

    ICommand _clickCommand0;
    public ICommand ClickCommand0
    {
        get { return _clickCommand0; }
        set { SetProperty(ref _clickCommand0, value); }
    }

    ICommand _clickCommand1;
    public ICommand ClickCommand1
    {
        get { return _clickCommand1; }
        set { SetProperty(ref _clickCommand1, value); }
    }

    ICommand _clickCommand2;
    public ICommand ClickCommand2
    {
        get { return _clickCommand2; }
        set { SetProperty(ref _clickCommand2, value); }
    }

    ICommand _clickTargetCommand;
    public ICommand ClickTargetCommand
    {
        get { return _clickTargetCommand; }
        set { SetProperty(ref _clickTargetCommand, value); }
    }



    ICommand _clickBTCommand;
    public ICommand ClickBTCommand
    {
        get { return _clickBTCommand; }
        set { SetProperty(ref _clickBTCommand, value); }
    }

    ICommand _clickPriceCommand;
    public ICommand ClickPriceCommand
    {
        get { return _clickPriceCommand; }
        set { SetProperty(ref _clickPriceCommand, value); }
    }

    ICommand _closeBelowCommand;
    public ICommand CloseBelowCommand
    {
        get { return _closeBelowCommand; }
        set { SetProperty(ref _closeBelowCommand, value); }
    }

    ICommand _submitCommand;
    public ICommand SubmitCommand
    {
        get { return _submitCommand; }
        set { SetProperty(ref _submitCommand, value); }
    }

    bool _slotReady1;
    public bool SlotReady1
    {
        get { return _slotReady1; }
        set { SetProperty(ref _slotReady1, value); }
    }

    bool _slotReady2;
    public bool SlotReady2
    {
        get { return _slotReady2; }
        set { SetProperty(ref _slotReady2, value); }
    }

    bool _showBelowEquip;
    public bool ShowBelowEquip
    {
        get { return _showBelowEquip; }
        set { SetProperty(ref _showBelowEquip, value); }
    }

    /// <summary>
    /// ClickPropMeta2 looks up a prop by a fixed name and shows its static detail. It is assigned
    /// once here.
    /// </summary>
    protected override void OnStart()
    {
        ClickPropMeta2 = new DelegateCommand(() =>
        {
            视图_道具静态详情.Show(MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name == "高级九彩云龙珠"));
        });
    }

    /// <summary>
    /// Sends the selected weapon with the current mode, where true is super refining and false is
    /// advanced. Nothing is sent until a weapon is selected.
    /// </summary>
    public void 开始炼化()
    {
        if (_selectedVm == null)
        {
            return;
        }
        NetworkFactory.SendOperationEvent(OperationEventCode.神兵_开始炼化, _selectedVm.Id, EnhanceRefine);
    }

    /// <summary>
    /// Sends the request to save the unsaved refine result for the selected weapon. With no
    /// selection it returns without sending.
    /// </summary>
    public void 保存炼化属性()
    {
        if (_selectedVm == null)
        {
            return;
        }
        NetworkFactory.SendOperationEvent(OperationEventCode.神兵_保存炼化属性, _selectedVm.Id);
    }

    /// <summary>
    /// Costs compared with RealAmount1 to colour TextColor1 and TextColor2. They are public fields,
    /// so Unity can set them per instance.
    /// </summary>
    public int 高级炼化消耗 = 10;
    public int 超级炼化消耗 = 20;

    /// <summary>
    /// Only switch the mode flag that 开始炼化 sends. Neither one contacts the server.
    /// </summary>
    public void 设置高级炼化()
    {
        EnhanceRefine = false;
    }

    public void 设置超级炼化()
    {
        EnhanceRefine = true;
    }

    bool _enhanceRefine;
    public bool EnhanceRefine
    {
        get { return _enhanceRefine; }
        set { SetProperty(ref _enhanceRefine, value); }
    }

    ICommand _clickPropMeta1;
    public ICommand ClickPropMeta1
    {
        get { return _clickPropMeta1; }
        set { SetProperty(ref _clickPropMeta1, value); }
    }

    ICommand _clickPropMeta2;
    public ICommand ClickPropMeta2
    {
        get { return _clickPropMeta2; }
        set { SetProperty(ref _clickPropMeta2, value); }
    }

    Color _textColor1;
    public Color TextColor1
    {
        get { return _textColor1; }
        set { SetProperty(ref _textColor1, value); }
    }

    Color _textColor2;
    public Color TextColor2
    {
        get { return _textColor2; }
        set { SetProperty(ref _textColor2, value); }
    }

    int _realAmount1;
    public int RealAmount1
    {
        get { return _realAmount1; }
        set { SetProperty(ref _realAmount1, value); }
    }


    /// <summary>
    /// Records which slot (1 or 2) opened the lower equipment panel. It starts at 1.
    /// </summary>
    byte _currentSlotId = 1;
    void OnClickCommand1()
    {
        _currentSlotId = 1;
        ShowBelowEquip = true;
    }
    void OnClickCommand2()
    {
        _currentSlotId = 2;
        ShowBelowEquip = true;
    }

    /// <summary>
    /// The two luck toggles exclude each other. Clicking one clears the other, then flips itself.
    /// For example, from both off, clicking luck gives luck on, and then clicking super gives luck
    /// off and super on.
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

    void OnClickCloseBelowCommand()
    {
        ShowBelowEquip = false;
    }

    SBObject _meta;
    /// <summary>
    /// Copies the name, level, icon and type id from an SBObject into the panel-level fields, and
    /// clears HasUnsaved.
    /// </summary>
    public void SetMeta(SBObject meta)
    {
        _meta = meta;
        Id = _meta.PropTypeId;
        Level = _meta.Level;
        Name = _meta.Name;
        Sprite = _meta.Icon;
        HasUnsaved = false;

    }

    int _id;
    public int Id
    {
        get { return _id; }
        set { SetProperty(ref _id, value); }
    }

    int _targetGold;
    public int TargetGold
    {
        get { return _targetGold; }
        set { SetProperty(ref _targetGold, value); }
    }

    Color _goldColor;
    public Color GoldColor
    {
        get { return _goldColor; }
        set { SetProperty(ref _goldColor, value); }
    }

    bool _selected;
    public bool Selected
    {
        get { return _selected; }
        set { SetProperty(ref _selected, value); }
    }

    bool _canRefine;
    public bool CanRefine
    {
        get { return _canRefine; }
        set { SetProperty(ref _canRefine, value); }
    }

    bool _hasUnsaved;
    public bool HasUnsaved
    {
        get { return _hasUnsaved; }
        set { SetProperty(ref _hasUnsaved, value); }
    }

    int _level;
    public int Level
    {
        get { return _level; }
        set { SetProperty(ref _level, value); }
    }

    int _nextLevel;
    public int NextLevel
    {
        get { return _nextLevel; }
        set { SetProperty(ref _nextLevel, value); }
    }

    string _name;
    public string Name
    {
        get { return _name; }
        set { SetProperty(ref _name, value); }
    }

    string _sprite;
    public string Sprite
    {
        get { return _sprite; }
        set { SetProperty(ref _sprite, value); }
    }

    ICommand _clickCommand;
    public ICommand ClickCommand
    {
        get { return _clickCommand; }
        set { SetProperty(ref _clickCommand, value); }
    }

    ICommand _clickEquipmentMeta;
    public ICommand ClickEquipmentMeta
    {
        get { return _clickEquipmentMeta; }
        set { SetProperty(ref _clickEquipmentMeta, value); }
    }

    #region 按钮逻辑

    /// <summary>
    /// Clears every Selected flag before setting this one, so only one weapon is marked. The id is
    /// saved to UiState so that a later list refresh can reselect it. Slots 1 and 2 are reset, and
    /// the attribute list request is sent. The next level is then looked up by same Style, same
    /// Name and Level + 1.
    /// </summary>
    void OnClickSelectItem(ItemViewModel vm)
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
        // Slot 0 opens the instance detail of the selected weapon. The click does nothing if its
        // prop type has no PropObject.
        ClickCommand0 = new DelegateCommand(() => { OnClickEquipment(vm.Id, vm.Meta.PropTypeId); });
        SlotReady1 = false;
        SlotReady2 = false;

        NetworkFactory.SendOperationEvent(OperationEventCode.神兵_获取可炼化属性列表, vm.Id);

        var next = MetaTable<SBObject>.ItemList.FirstOrDefault(p => p.Style == _selectedVm.Meta.Style && p.Name == _selectedVm.Meta.Name && p.Level == _selectedVm.Meta.Level + 1);
        if (next == null)
        {
            // At top level, the target and need fields are cleared and no refine-needs request is sent.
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
        // FullLevel is reset so that a weapon below top level shows its target again.
        FullLevel = false;

        _targetProp = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == next.PropTypeId);

        SpriteTarget = next.Icon;
        LabelTarget = next.DisplayName;

        // Requested only when a next level exists. The reply is handled by On神兵_获取炼化需求.
        NetworkFactory.SendOperationEvent(OperationEventCode.神兵_获取炼化需求, vm.Id);
    }

    /// <summary>
    /// Looks up the PropObject for the type and opens the instance detail. If there is no row, it
    /// returns quietly.
    /// </summary>
    void OnClickEquipment(ObjectId id, short propId)
    {
        var x = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propId);
        if (x == null)
        {
            return;
        }
        视图_道具实例详情.Show(id, x, ObjectId.Empty, true);
    }

    #endregion

    /// <summary>
    /// Each time the panel starts showing, it requests a fresh weapon list, and the reply rebuilds
    /// EquipmentList.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.道具_获取可炼化神兵列表);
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


    #region Data

    /// <summary>
    /// One refinable weapon instance. Meta is a plain field, so replacing it raises no change
    /// notice. The label, name and icon are copied from it once, when the item is built.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public SBObject Meta;

        ObjectId _id;
        public ObjectId Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        string _sprite;
        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }

        string _label;
        public string Label
        {
            get { return _label; }
            set { SetProperty(ref _label, value); }
        }

        ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        ICommand _selectCommand;
        public ICommand SelectCommand
        {
            get { return _selectCommand; }
            set { SetProperty(ref _selectCommand, value); }
        }

        bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }

        public ItemViewModel(ObjectId id, SBObject meta)
        {
            Id = id;
            Meta = meta;
            Label = meta.DisplayName;
            Name = meta.Name;
            Sprite = meta.Icon;
        }
    }

    /// <summary>
    /// One displayed refine attribute. GainValue is the text already formatted by
    /// GainObject.ToPanelString.
    /// </summary>
    public class GainItemViewModel : BindableObject
    {
        string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        string _gainValue;
        public string GainValue
        {
            get { return _gainValue; }
            set { SetProperty(ref _gainValue, value); }
        }

        public GainItemViewModel(string name, string v)
        {
            Name = name;
            GainValue = v;
        }
    }

    #endregion

}
