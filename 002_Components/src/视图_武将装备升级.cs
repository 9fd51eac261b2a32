/*
 * Shows one animal's equipment slots, the current and next level of the selected slot, and what an
 * upgrade costs. OnStart builds one slot view model per EquipmentPartTypeCode except 五行神纹.
 * OnShowStart reads UiState.SelectedAnimal and SelectedAnimalEquipment, preselects a slot and
 * requests 武将_装备_列表. That reply sets each slot's meta by part and level and reselects the selected
 * slot. OnClickEquipment calls SetMeta, which fills the current and next level fields and gain
 * lists, and then requests 武将_装备_升级需求 for that part. That reply fills TargetGold, GoldColor and
 * PropList. The upgrade commands send the part of _selectedEquipment, which only OnClickEquipment
 * sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Assets.Scripts;
using Assets.Scripts.视图;
using Peppermint.DataBinding;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using UnityEngine;

public class 视图_武将装备升级 : BaseViewModel<视图_武将装备升级>
{
    private string _modelName;
    private string _animalName;
    /// <summary>
    /// Set only by OnClickEquipment; 升级装备 and 升十级 read it, so a slot must have been selected before
    /// they run.
    /// </summary>
    private EquipmentItemViewModel _selectedEquipment;
    /// <summary>
    /// _meta and _nextMeta are set by SetMeta and read by ClickCurrent and ClickNext; _nextMeta is
    /// the same part one level higher.
    /// </summary>
    private EquipmentObject _meta;
    private EquipmentObject _nextMeta;

    public string ModelName
    {
        get
        {
            return _modelName;
        }
        set { SetProperty(ref _modelName, value); }
    }

    public string AnimalName
    {
        get
        {
            return _animalName;
        }
        set { SetProperty(ref _animalName, value); }
    }
    public ObservableList<EquipmentItemViewModel> EquipmentList { get; set; } = new ObservableList<EquipmentItemViewModel>();
    public ObservableList<GainItemViewModel> BaseGain { get; set; } = new ObservableList<GainItemViewModel>();
    public ObservableList<GainItemViewModel> NextBaseGain { get; set; } = new ObservableList<GainItemViewModel>();
    public ObservableList<PropItemViewModel> PropList { get; set; } = new ObservableList<PropItemViewModel>();

    /// <summary>
    /// One required prop. Its colour is chosen once in the constructor, so changing RealAmount
    /// later does not recolour it.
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
            ClickPropMeta = new DelegateCommand(() => { 视图_道具静态详情.Show(meta); } );
            Sprite = meta.Icon;
            RealAmount = realAmount;
            TargetAmount = targetAmount;

            // Having exactly enough counts as met: 5 of 5 is green, 4 of 5 is red.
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
            set => SetProperty(ref _realAmount, value);
        }

        public int TargetAmount
        {
            get => _targetAmount;
            set => SetProperty(ref _targetAmount, value);
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }

        public Color TextColor
        {
            get => _textColor;
            set => SetProperty(ref _textColor, value);
        }

        public ICommand ClickPropMeta
        {
            get => _clickPropMeta;
            set => SetProperty(ref _clickPropMeta, value);
        }
    }

    /// <summary>
    /// These fields describe the selected slot's current level and the level after it; SetMeta
    /// writes them.
    /// </summary>
    private int _id;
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

    public int Id
    {
        get => _id;
        set => SetProperty(ref _id, value);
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

    public int NextLevel { 
        get => _nextLevel;
        set => SetProperty(ref _nextLevel, value);
    }

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    public string NextName {
        get => _nextName;
        set => SetProperty(ref _nextName, value);
    }

    public string Sprite
    {
        get => _sprite;
        set => SetProperty(ref _sprite, value);
    }

    public string NextSprite {
        get => _nextSprite;
        set => SetProperty(ref _nextSprite, value);
    }

    ICommand _clickCommand;
    public ICommand ClickCommand
    {
        get => _clickCommand;
        set => SetProperty(ref _clickCommand, value);
    }
    ICommand _clickEquipmentMeta;
    public ICommand ClickEquipmentMeta
    {
        get => _clickEquipmentMeta;
        set => SetProperty(ref _clickEquipmentMeta, value);
    }
    ICommand _clickNextEquipmentMeta;
    public ICommand ClickNextEquipmentMeta
    {
        get => _clickNextEquipmentMeta;
        set => SetProperty(ref _clickNextEquipmentMeta, value);
    }

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.武将_装备_列表, 武将_装备_列表);
        NetworkFactory.AddSubEventListener(SubEventCode.武将_装备_升级需求, 武将_装备_升级需求);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_装备_列表, 武将_装备_列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_装备_升级需求, 武将_装备_升级需求);
    }
    
    // 参数1 真实资金
    // 参数2 目标资金
    // 参数3 道具需求列表
    void 武将_装备_升级需求(EventData response)
    {
        GameUtils.TryReadDic<int>(response.Parameters, 1, out var realGold);
        GameUtils.TryReadDic<int>(response.Parameters, 2, out var targetGold);
        GameUtils.TryReadDic<IList>(response.Parameters, 3, out var valueList);
        
        // valueList.Count is read here, before any check, so the reply must carry key 3.
        Debug.LogFormat("real={0},target={1},props={2}", realGold, targetGold, valueList.Count);

        TargetGold = targetGold;
        // As with props, an equal amount is enough: real 100 against target 100 gives green, and
        // 99 gives red.
        if (realGold >= TargetGold)
        {
            GoldColor = Color.green;
        }
        else
        {
            GoldColor = Color.red;
        }
        
        // PropList is replaced, not merged. Each entry is cast to PropRequirementItem, and
        // requirements whose PropTypeId has no PropObject are dropped.
        PropList.Clear();
        foreach(PropRequirementItem item in valueList)
        {
            var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == item.PropTypeId);
            if (meta != null)
            {
                PropItemViewModel vm = new PropItemViewModel(meta, item.RealAmount, item.RequirementAmount); 
                PropList.Add(vm);
            }
        }
    }
    
    // 服务器返回 参数1，装备列表  A table 每一行是一个Key，Value为 IDictionary<byte, object> 结构如下
    // [Key = 1] 装备 固定字段 部位 见判断 // [Key = 2] 装备等级 // [Key = 3] 加成1// [Key = 4] 加成2
    void 武将_装备_列表(EventData response)
    {
        GameUtils.TryReadDic<IList>(response.Parameters, 1, out var valueList);

        foreach (Dictionary<byte, object> item in valueList)
        {
            GameUtils.TryReadDic<EquipmentPartTypeCode>(item, 1, out var part);
            GameUtils.TryReadDic<byte>(item, 2, out var level);
            GameUtils.TryReadDic<Int16>(item, 3, out var c1);
            GameUtils.TryReadDic<Int16>(item, 4, out var c2);

            // Rows are matched to slots by part. A row for a part with no slot, such as 五行神纹, is
            // ignored, and slots without a row keep their earlier meta.
            var vm = EquipmentList.FirstOrDefault(p => p.Part == part);
            if (vm != null)
            {
                // The meta is the EquipmentObject with the same part and the reported level; if
                // none exists, null is passed on.
                var meta = MetaTable<EquipmentObject>.ItemList.FirstOrDefault(p => p.Part == vm.Part && p.Level == level);
                vm.SetBaseMeta(meta);
            }
        }

        // Reselecting refreshes SetMeta with the new levels and sends a new upgrade-requirement
        // request for that slot.
        var currentVm = EquipmentList.FirstOrDefault(p => p.Selected);
        if (currentVm != null)
        {
            OnClickEquipment(currentVm);
        }
    }

    protected override void OnStart()
    {
        EquipmentList.Clear();
        // Slots follow Enum.GetValues order, which is ascending by underlying value. The list is
        // built here once, and the lambda captures each slot's own vm.
        foreach (object part in Enum.GetValues(typeof(EquipmentPartTypeCode)))
        {
            if ((EquipmentPartTypeCode)part != EquipmentPartTypeCode.五行神纹) // 这个单独做一个界面
            {
                var vm = new EquipmentItemViewModel((EquipmentPartTypeCode)part);
                vm.ClickCommand = new DelegateCommand(() => OnClickEquipment(vm));
                EquipmentList.Add(vm);
            }
        }

        ClickEquipmentMeta = new DelegateCommand(ClickCurrent);
        ClickNextEquipmentMeta = new DelegateCommand(ClickNext);
    }

    protected override void OnShowStart()
    {
        // With no selected equipment, no slot is preselected until the user clicks one. Otherwise
        // the slot with the same part is chosen, or the first slot if none matches.
        EquipmentObject meta = UiState.SelectedAnimalEquipment;
        ModelName = UiState.SelectedAnimal.ModelMeta.Name;
        AnimalName = UiState.SelectedAnimal.AnimalName;

        if (meta != null)
        {
            // This runs before the list reply arrives, so the slot's meta may still be from an
            // earlier show; the reply reselects the slot with updated levels.
            var currentVm = EquipmentList.FirstOrDefault(p => p.Meta.Part == meta.Part) ?? EquipmentList.FirstOrDefault();
            OnClickEquipment(currentVm);
        }

        // 装备_列表
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_装备_列表, UiState.SelectedAnimal.Id);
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

    protected void OnClickEquipment(EquipmentItemViewModel vm)
    {
        // All slots are cleared first, so at most one slot is marked Selected after this method.
        foreach(EquipmentItemViewModel item in EquipmentList)
        {
            item.Selected = false;
        }

        // The slot state is set before the request, so the requirement reply and the upgrade
        // commands apply to this slot.
        vm.Selected = true;
        _selectedEquipment = vm;
        SetMeta(vm.Meta);
        // 发送 '装备_升级需求'
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_装备_升级需求, (byte)_selectedEquipment.Part);
    }

    public void 升级装备()
    {
        // Sends the selected slot's meta part as a byte; OnClickEquipment sends vm.Part.
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_装备_升级, (byte)_selectedEquipment.Meta.Part);
    }

    public void 升十级() {
        // Same target as 升级装备 but a different operation code.
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_装备_一键升10级, (byte)_selectedEquipment.Meta.Part);
    }
    
    void ClickCurrent()
    {
        // Does nothing until SetMeta has run. The title shows the animal name and the part name in
        // orange rich text.
        if (_meta != null)
        {
            视图_装备库.Show($"武将<color=orange>{UiState.SelectedAnimal.AnimalName}</color>的<color=orange>{_meta.Part.ToString()}</color>", _meta, UiState.SelectedAnimal.Id);
        }
    }

    void ClickNext()
    {
        // Does nothing at the highest level, where no next meta exists.
        if (_nextMeta != null)
        {
            视图_道具静态详情.ShowAnimalEquipment(_nextMeta);
        }
    }

    public void SetMeta(EquipmentObject meta)
    {
        // meta must not be null, since its fields are read at once.
        _meta = meta;
        Id = _meta.Id;
        Level = _meta.Level;
        Name = _meta.Name;
        Sprite = _meta.Icon;

        BaseGain.Clear();
        // Each gain id is resolved through MetaTable<GainObject>; unknown ids are skipped, so
        // BaseGain can have fewer entries than AnimalBaseGain.
        foreach (IntItem item in meta.AnimalBaseGain)
        {
            var gain = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
            if (gain != null)
            {
                var gainVm = new GainItemViewModel(gain, item.V);
                BaseGain.Add(gainVm);
            }
        }

        // The next level is the same part at Level + 1; for example, a level 4 piece looks for a
        // level 5 piece of that part. With no match, HasNextLevel turns false.
        _nextMeta = MetaTable<EquipmentObject>.ItemList.FirstOrDefault(p => p.Level == meta.Level + 1 && p.Part == meta.Part);
        if (_nextMeta != null)
        {
            HasNextLevel = true;
            NextName = _nextMeta.Name;
            NextLevel = _nextMeta.Level;
            NextSprite = _nextMeta.Icon;

            // Gain ids are resolved as for BaseGain; unknown ids are skipped.
            NextBaseGain.Clear();
            foreach (IntItem item in _nextMeta.AnimalBaseGain)
            {
                var gain = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
                if (gain != null)
                {
                    var gainVm = new GainItemViewModel(gain, item.V);
                    NextBaseGain.Add(gainVm);
                }
            }
        }
        else
        {
            HasNextLevel = false;
        }
    }
}
