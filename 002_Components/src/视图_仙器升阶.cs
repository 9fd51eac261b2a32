/*
 * Runs an upgrade screen for items described by XQObject table entries. On show it asks the server
 * for the list of upgradeable items. The reply fills EquipmentList and selects one item, which
 * sends a second request for that item's upgrade requirements. That second reply sets the price
 * and amounts and fills CandidateList, from which the user places one candidate into each of two
 * slots opened with ClickCommand1 or ClickCommand2. Submit sends the selected item and both slot
 * candidates once the local checks pass. Both reply handlers are registered in OnEnable and
 * removed in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using ExitGames.Client.Photon;
using Assets.Scripts;
public class 视图_仙器升阶 : BaseViewModel<视图_仙器升阶>
{
    /// <summary>
    /// An item whose Meta.Level is at or above this value counts as full level. With 5, selecting a
    /// level 5 item sets FullLevel and sends no requirements request.
    /// </summary>
    public int MaxLevel = 5;
    public ObservableList<ItemViewModel> EquipmentList { get; set; } = new ObservableList<ItemViewModel>();
    /// <summary>
    /// Rebuilt from scratch on every requirements reply.
    /// </summary>
    public ObservableList<CandidateItemViewModel> CandidateList { get; set; } = new ObservableList<CandidateItemViewModel>(); // 候选材料2个
    /// <summary>
    /// Set by OnClickSelectItem; its Id is the first id in the upgrade request.
    /// </summary>
    private ItemViewModel _selectedVm;
    /// <summary>
    /// Candidates placed into slots 1 and 2; OnSubmitCommand refuses to send while either is null.
    /// </summary>
    private CandidateItemViewModel _candidateVm1;
    private CandidateItemViewModel _candidateVm2;
    /// <summary>
    /// Next-level PropObject for the selected item, shown by ClickTargetCommand; stays null if no
    /// PropObject matches the next level's PropTypeId.
    /// </summary>
    private PropObject _targetProp; // 待升级的目标

    private bool _fullLevel; // 已经到达最终等级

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

    private bool _slotReady1;
    private bool _slotReady2; // 放置区域是否已有放置

    private bool _showBelowEquip; // 显示底部装备列表

    private ICommand _clickEquipmentMeta; // 查看当前升阶装备
    private ICommand _clickNextEquipmentMeta; // 查看下一阶

    /// <summary>
    /// Price and the two amounts are copied from the requirements reply; BTStr is built from the
    /// amounts.
    /// </summary>
    private int _price;
    private int _btNeedAmount;
    private int _btHasAmount;
    private string _btStr;

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.On客户端_道具_获取可升级仙器列表, On道具_获取可升级仙器列表);
        NetworkFactory.AddSubEventListener(SubEventCode.On客户端_仙器_获取升级需求, On仙器_获取升级需求);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.On客户端_道具_获取可升级仙器列表, On道具_获取可升级仙器列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.On客户端_仙器_获取升级需求, On仙器_获取升级需求);
    }

    /// <summary>
    /// Parameter 1 is a list of dictionaries, each holding an instance id under key 1 and a prop
    /// type id under key 2. Parameter 2 is an optional id to preselect.
    /// </summary>
    private void On道具_获取可升级仙器列表(EventData response)
    {
        response.Parameters.TryReadDic(1, out IList propList);
        response.Parameters.TryReadDic(2, out MongoDB.Bson.ObjectId selectId);
        EquipmentList.Clear();
        foreach (Dictionary<byte, object> item in propList)
        {
            item.TryReadDic(1, out MongoDB.Bson.ObjectId itemId);
            item.TryReadDic(2, out short propTypeId);
            // Entries whose prop type has no XQObject row are dropped from the list.
            XQObject meta = MetaTable<XQObject>.ItemList.FirstOrDefault(p => p.PropTypeId == propTypeId);
            if (meta != null)
            {
                var itemView = new ItemViewModel(itemId, meta);
                // itemView is a new local on each iteration, so each lambda acts on its own entry.
                itemView.SelectCommand = new DelegateCommand(() =>
                {
                    OnClickSelectItem(itemView);
                });
                itemView.ClickCommand = new DelegateCommand(() =>
                {
                    视图_道具实例详情.Show(itemView.Id, MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == meta.PropTypeId), MongoDB.Bson.ObjectId.Empty, true);
                });
                EquipmentList.Add(itemView);
            }
        }

        // A non-empty id from the server replaces the remembered UiState.SelectedPropId. Otherwise
        // the earlier selection is kept across refreshes.
        if (selectId != MongoDB.Bson.ObjectId.Empty)
        {
            UiState.SelectedPropId = selectId;
        }

        if (UiState.SelectedPropId != MongoDB.Bson.ObjectId.Empty)
        {
            // 选中
            var itemVm = EquipmentList.FirstOrDefault(p => p.Id == UiState.SelectedPropId) ?? EquipmentList.FirstOrDefault();
            if (itemVm != null)
            {
                // Selecting here also sends the requirements request for that item.
                OnClickSelectItem(itemVm);
            }
        }
        ShowBelowEquip = false;
        // Sorting happens after selection, so the fallback above picks the first entry in server
        // order. Levels 1, 3, 2 end up as 3, 2, 1.
        EquipmentList.Sort((x, y) => y.Meta.Level.CompareTo(x.Meta.Level));
    }

    /// <summary>
    /// Keys 1, 2 and 3 carry the price, needed amount and held amount. Key 101 carries candidate
    /// entries with the same id/type layout as the item list.
    /// </summary>
    private void On仙器_获取升级需求(EventData response)
    {
        // Candidates from the previously selected item are discarded. The slot fields
        // _candidateVm1 and _candidateVm2 are not touched here.
        CandidateList.Clear();
        response.Parameters.TryReadDic(1, out int price);
        response.Parameters.TryReadDic(2, out int needAmount);
        response.Parameters.TryReadDic(3, out int hasAmount);
        response.Parameters.TryReadDic(101, out IList candidateList);
        
        Price = price;
        BTNeedAmount = needAmount;
        BTHasAmount = hasAmount;
        // For example, 3 held and 5 needed gives "3/5".
        BTStr = BTHasAmount.ToString() + "/" + BTNeedAmount.ToString();
        
        foreach (Dictionary<byte, object> item in candidateList)
        {
            item.TryReadDic(1, out MongoDB.Bson.ObjectId itemId);
            item.TryReadDic(2, out short propTypeId);
            XQObject meta = MetaTable<XQObject>.ItemList.FirstOrDefault(p => p.PropTypeId == propTypeId);
            if (meta != null)
            {
                var itemView = new CandidateItemViewModel(itemId, meta);
                itemView.ClickCommand = new DelegateCommand(() =>
                {
                    // propTypeId is captured per entry, so the details view gets this candidate's
                    // own type.
                    OnClickEquipment(itemView.Id, propTypeId);
                });
                itemView.SelectCommand = new DelegateCommand(() =>
                {
                    OnSelectCandidate(itemView);
                });
                CandidateList.Add(itemView);
            }
        }
    }

    /// <summary>
    /// Places vm into the slot last opened (_currentSlotId). A candidate that is already selected
    /// is ignored, so one candidate cannot fill both slots.
    /// </summary>
    private void OnSelectCandidate(CandidateItemViewModel vm)
    {
        if (vm.Selected)
        {
            return;
        }

        // Frees whatever sits in the current slot and resets unselected entries, while a candidate
        // placed in the other slot keeps its place. For example, with A in slot 1 and C in slot 2,
        // picking B for slot 1 clears A and leaves C.
        foreach (var cVm in CandidateList)
        {
            if (cVm.TargetSlotId == _currentSlotId || !cVm.Selected)
            {
                cVm.TargetSlotId = 0;
                cVm.Selected = false;
            }
        }

        vm.Selected = true;
        vm.TargetSlotId = _currentSlotId;

        // Closes the candidate list once a candidate is placed.
        ShowBelowEquip = false;
        if (_currentSlotId == 1)
        {
            Sprite1 = vm.Meta.Icon;
            Label1 = vm.Meta.DisplayName;
            SlotReady1 = true;
            _candidateVm1 = vm;
        }
        else if (_currentSlotId == 2)
        {
            Sprite2 = vm.Meta.Icon;
            Label2 = vm.Meta.DisplayName;
            SlotReady2 = true;
            _candidateVm2 = vm;
        }
    }

    /// <summary>
    /// Makes vm the only selected entry and remembers its id in UiState so a later list refresh can
    /// restore it.
    /// </summary>
    private void OnClickSelectItem(ItemViewModel vm)
    {
        foreach (var itemVm in EquipmentList)
        {
            itemVm.Selected = false; // 先全部先设成默认
        }

        vm.Selected = true;
        _selectedVm = vm;
        UiState.SelectedPropId = _selectedVm.Id;

        // This early return happens before the slot reset and the request, so the icons, labels
        // and slot state from the previous item stay as they were.
        if (vm.Meta.Level >= MaxLevel) // 满级的仙器
        {
            FullLevel = true;
            return;
        }
        FullLevel = false;

        Sprite0 = vm.Meta.Icon;
        Label0 = vm.Meta.DisplayName;
        // Rebuilt on each selection so the command opens the currently selected item.
        ClickCommand0 = new DelegateCommand(() =>
        {
            OnClickEquipment(vm.Id, vm.Meta.PropTypeId);
        });

        // Marks both placement areas empty for the new item.
        SlotReady1 = false;
        SlotReady2 = false;

        // 发送事件获取需求
        NetworkFactory.SendOperationEvent(OperationEventCode.On客户端_仙器_获取升级需求, new object[] { vm.Id });

        if (_selectedVm == null)
        {
            return;
        }

        // 目标仙器
        XQObject nextXQObject = MetaTable<XQObject>.ItemList.FirstOrDefault(p =>
            p.Style == _selectedVm.Meta.Style &&
            p.Name == _selectedVm.Meta.Name &&
            p.Level == _selectedVm.Meta.Level + 1);
        if (nextXQObject == null)
        {
            return;
        }

        _targetProp = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == nextXQObject.PropTypeId);
        SpriteTarget = nextXQObject.Icon;
        LabelTarget = nextXQObject.DisplayName;
        // Earlier placements are dropped so the new item needs two fresh candidates before submit.
        _candidateVm1 = null;
        _candidateVm2 = null;
    }

    /// <summary>
    /// Shows instance details only when the type id resolves to a PropObject; otherwise it does
    /// nothing.
    /// </summary>
    private void OnClickEquipment(MongoDB.Bson.ObjectId id, short propId)
    {
        var propObject = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propId);
        if (propObject == null)
        {
            return;
        }
        视图_道具实例详情.Show(id, propObject, MongoDB.Bson.ObjectId.Empty, true);
    }
    
    /// <summary>
    /// Wires the fixed commands once. ClickTargetCommand reads _targetProp when clicked, so it
    /// shows whatever the latest selection set.
    /// </summary>
    protected override void OnStart()
    {
        ClickCommand1 = new DelegateCommand(OnClickCommand1);
        ClickCommand2 = new DelegateCommand(OnClickCommand2);
        CloseBelowCommand = new DelegateCommand(OnClickCloseBelowCommand);
        ClickTargetCommand = new DelegateCommand(() =>
        {
            视图_道具静态详情.Show(_targetProp);
        });
        ClickBTCommand = new DelegateCommand(() =>
        {
            视图_道具静态详情.ShowByPropType(PropType.补天);
        });
        ClickPriceCommand = new DelegateCommand(() =>
        {
            视图_道具静态详情.ShowByPropType(PropType.金元宝);
        });
        SubmitCommand = new DelegateCommand(OnSubmitCommand); // 材料已经放置，开始升阶
    }

    /// <summary>
    /// Checks run in order: both slots filled, then held amount not below needed, then a selected
    /// item. Only the first two show a message.
    /// </summary>
    private void OnSubmitCommand()
    {
        if (_candidateVm1 == null || _candidateVm2 == null)
        {
            视图_冒泡消息.ShowMessage("还不具备升级条件");
            return;
        }

        if (BTHasAmount < BTNeedAmount)
        {
            视图_冒泡消息.ShowMessage("补天数量不足");
            return;
        }
        
        if (_selectedVm == null)
        {
            return;
        }

        // 发送升阶事件
        NetworkFactory.SendOperationEvent(OperationEventCode.On客户端_仙器_升级, new object[]
        {
            _selectedVm.Id,
            _candidateVm1.Id,
            _candidateVm2.Id
        });
    }

    /// <summary>
    /// The slot that the next candidate pick fills. It starts at 1 and is changed only by the two
    /// slot commands.
    /// </summary>
    private byte _currentSlotId = 1; // slot1： 第一个放置，slot2： 第2个放置区域
    /// <summary>
    /// Opens the candidate list for slot 1; the pick then lands there via OnSelectCandidate.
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

    private void OnClickCloseBelowCommand()
    {
        ShowBelowEquip = false;
    }
    /// <summary>
    /// The reply arrives in On道具_获取可升级仙器列表, which only runs while the component is enabled.
    /// </summary>
    protected override void OnShowStart()
    {
        // 发送请求 可升级仙器列表
        NetworkFactory.SendOperationEvent(OperationEventCode.On客户端_道具_获取可升级仙器列表);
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


    // 已经到达最终等级
    public bool FullLevel
    {
        get => _fullLevel;
        set => SetProperty(ref _fullLevel, value);
    }

    // 装备的图标
    public string SpriteTarget
    {
        get => _spriteTarget;
        set => SetProperty(ref _spriteTarget, value);
    }

    public string Sprite0
    {
        get => _sprite0;
        set => SetProperty(ref _sprite0, value);
    }

    public string Sprite1
    {
        get => _sprite1;
        set => SetProperty(ref _sprite1, value);
    }
    public string Sprite2
    {
        get => _sprite2;
        set => SetProperty(ref _sprite2, value);
    }

    // 装备的标签 往往是名称
    public string Label0
    {
        get => _label0;
        set => SetProperty(ref _label0, value);
    }
    public string Label1
    {
        get => _label1;
        set => SetProperty(ref _label1, value);
    }
    public string Label2
    {
        get => _label2;
        set => SetProperty(ref _label2, value);
    }

    public string LabelTarget
    {
        get => _labelTarget;
        set => SetProperty(ref _labelTarget, value);
    }

    // 第一个升级装备
    public ICommand ClickCommand0
    {
        get => _clickCommand0;
        set => SetProperty(ref _clickCommand0, value);
    }

    // 待放置区域1
    public ICommand ClickCommand1
    {
        get => _clickCommand1;
        set => SetProperty(ref _clickCommand1, value);
    }

    // 放置区域2
    public ICommand ClickCommand2
    {
        get => _clickCommand2;
        set => SetProperty(ref _clickCommand2, value);
    }
    
    // 查看待升级的装备
    public ICommand ClickTargetCommand
    {
        get => _clickTargetCommand;
        set => SetProperty(ref _clickTargetCommand, value);
    }
    
    public ICommand ClickBTCommand
    {
        get => _clickBTCommand;
        set => SetProperty(ref _clickBTCommand, value);
    }
    
    public ICommand ClickPriceCommand
    {
        get => _clickPriceCommand;
        set => SetProperty(ref _clickPriceCommand, value);
    }
    
    public ICommand CloseBelowCommand
    {
        get => _closeBelowCommand;
        set => SetProperty(ref _closeBelowCommand, value);
    }
    // 提交按钮
    public ICommand SubmitCommand
    {
        get => _submitCommand;
        set => SetProperty(ref _submitCommand, value);
    }

    /// <summary>
    /// Set to true when a candidate is placed and to false when a new item is selected.
    /// </summary>
    public bool SlotReady1
    {
        get => _slotReady1;
        set => SetProperty(ref _slotReady1, value);
    }

    public bool SlotReady2
    {
        get => _slotReady2;
        set => SetProperty(ref _slotReady2, value);
    }


    /// <summary>
    /// Opened by the slot commands and closed by a placement, by CloseBelowCommand or by a list
    /// reply.
    /// </summary>
    public bool ShowBelowEquip
    {
        get => _showBelowEquip;
        set => SetProperty(ref _showBelowEquip, value);
    }

    // 查看装备的元数据
    public ICommand ClickEquipmentMeta
    {
        get => _clickEquipmentMeta;
        set => SetProperty(ref _clickEquipmentMeta, value);
    }

    // 查看升阶的目标装备的元数据
    public ICommand ClickNextEquipmentMeta
    {
        get => _clickNextEquipmentMeta;
        set => SetProperty(ref _clickNextEquipmentMeta, value);
    }

    public int Price
    {
        get => _price;
        set => SetProperty(ref _price, value);
    }

    public int BTNeedAmount
    {
        get => _btNeedAmount;
        set => SetProperty(ref _btNeedAmount, value);
    }

    public int BTHasAmount
    {
        get => _btHasAmount;
        set => SetProperty(ref _btHasAmount, value);
    }

    /// <summary>
    /// Display text in held/needed form, assigned by the requirements handler.
    /// </summary>
    public string BTStr
    {
        get => _btStr;
        set => SetProperty(ref _btStr, value);
    }

    /// <summary>
    /// One row of the upgradeable item list. Its display fields are copied from the XQObject row
    /// once, in the constructor.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        /// <summary>
        /// Level is read by the full-level check, the next-level lookup and the list sort.
        /// </summary>
        public XQObject Meta;
        private MongoDB.Bson.ObjectId _id;
        private string _name;
        private string _sprite;
        private string _label;
        private ICommand _clickCommand;
        private ICommand _selectCommand;
        private bool _selected;

        public ItemViewModel(MongoDB.Bson.ObjectId id, XQObject meta)
        {
            Id = id;
            Meta = meta;
            Label = meta.DisplayName;
            Name = meta.Name;
            Sprite = meta.Icon;
        }

        public MongoDB.Bson.ObjectId Id
        {
            get => _id;
            set => SetProperty(ref _id, value, "Id", false);
        }
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, "Name", false);
        }
        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, "Sprite", false);
        }

        public string Label
        {
            get => _label;
            set => SetProperty(ref _label, value, "Label", false);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, "ClickCommand", false);
        }

        public ICommand SelectCommand
        {
            get => _selectCommand;
            set => SetProperty(ref _selectCommand, value, "SelectCommand", false);
        }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value, "Selected", false);
        }
    }

    /// <summary>
    /// One candidate material row from the requirements reply. It has the same fields as
    /// ItemViewModel, plus the slot it occupies.
    /// </summary>
    public class CandidateItemViewModel : BindableObject
    {
        public XQObject Meta;
        private MongoDB.Bson.ObjectId _id;
        private string _name;
        private string _sprite;
        private string _label;
        private ICommand _clickCommand;
        private ICommand _selectCommand;
        private bool _selected;

        /// <summary>
        /// 0 means not placed; 1 or 2 is the slot set by OnSelectCandidate.
        /// </summary>
        public byte TargetSlotId;

        public CandidateItemViewModel(MongoDB.Bson.ObjectId id, XQObject meta)
        {
            Id = id;
            Meta = meta;
            Label = meta.DisplayName;
            Name = meta.Name;
            Sprite = meta.Icon;
        }

        public MongoDB.Bson.ObjectId Id
        {
            get => _id;
            set => SetProperty(ref _id, value, "Id", false);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, "Name", false);
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, "Sprite", false);
        }

        public string Label
        {
            get => _label;
            set => SetProperty(ref _label, value, "Label", false);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, "ClickCommand", false);
        }

        public ICommand SelectCommand
        {
            get => _selectCommand;
            set => SetProperty(ref _selectCommand, value, "SelectCommand", false);
        }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value, "Selected", false);
        }
    }
}
