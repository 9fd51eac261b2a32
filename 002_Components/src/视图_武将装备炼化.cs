/*
 * Drives the screen for refining one piece of a general's equipment, keeping one selectable item
 * per equipment part and the refine results and costs for the selected part. OnStart builds the
 * part items once. OnShowStart picks the part from UiState.SelectedAnimalEquipment and asks the
 * server for the general's equipment list. The list reply gives each part its level-matched meta
 * and reselects the current item, which resets the header fields through SetMeta. The
 * refine-requirement reply fills the gain lists, the costs and the cost colours. 炼化装备 and 保存属性
 * send the selected part, so OnClickEquipment must have run before either is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using UnityEngine;

/// <summary>
/// 武将装备的炼化提升
/// </summary>
public class 视图_武将装备炼化 : BaseViewModel<视图_武将装备炼化>
{
    private string _modelName;
    private string _animalName;
    private Assets.Scripts.视图.EquipmentItemViewModel _selectedEquipment;
    private EquipmentObject _meta; //当前数据
    private EquipmentObject _nextMeta; //升级后数据

    /// <summary>
    /// Set only through 设置超级炼化 while EnhanceRefine is true, and cleared whenever EnhanceRefine is
    /// turned off.
    /// </summary>
    private bool _superRefine; //勾选超级炼化
    private bool _enhanceRefine; //高级炼化

    private ICommand _clickPropMeta1;
    private ICommand _clickPropMeta2;

    public ObservableList<Assets.Scripts.视图.EquipmentItemViewModel> EquipmentList { get; set; } =
        new ObservableList<Assets.Scripts.视图.EquipmentItemViewModel>();

    /// <summary>
    /// Thresholds compared against the amounts the server sends. Unity serializes public fields, so
    /// inspector values can replace these defaults.
    /// </summary>
    public int 高级炼化消耗 = 10;
    public int 超级炼化消耗 = 20;

    /// <summary>
    /// 装备炼化提示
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
            set => SetProperty(ref _name, value, nameof(Name), false);
        }

        public string GainValue
        {
            get => _gainValue;
            set => SetProperty(ref _gainValue, value, nameof(GainValue), false);
        }
    }

    /// <summary>
    /// RefineGain is filled from Pre4 and UnsavedGain from Pre5 of the refine-requirement reply.
    /// Both lists are rebuilt on every reply.
    /// </summary>
    public ObservableList<GainItemViewModel> RefineGain { get; set; } = new ObservableList<GainItemViewModel>();
    public ObservableList<GainItemViewModel> UnsavedGain { get; set; } = new ObservableList<GainItemViewModel>();

    private Color _textColor1;
    private Color _textColor2;
    private int _realAmount1;
    private int _realAmount2;
    private int _realAmount3;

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

    /// <summary>
    /// Each registration here is paired with a removal in OnDisable, so replies are handled only
    /// while this view is enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.武将_装备_列表, 武将_装备_列表);
        NetworkFactory.AddSubEventListener(SubEventCode.武将_装备_炼化需求, 武将_装备_炼化需求);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_装备_列表, 武将_装备_列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_装备_炼化需求, 武将_装备_炼化需求);
    }

    /// <summary>
    /// 炼化需求
    /// </summary>
    /// <param name="response"></param>
    private void 武将_装备_炼化需求(EventData response)
    {
        // Pre1 is whether refining is possible, Pre2 and Pre3 are the enhanced and super amounts,
        // Pre6 is the super price, and Pre4 and Pre5 are gain lists of IntItem.
        response.Parameters.TryReadDic((byte)ParameterCode.Pre1, out bool canRefine);
        response.Parameters.TryReadDic((byte)ParameterCode.Pre2, out int 高级消耗);
        response.Parameters.TryReadDic((byte)ParameterCode.Pre3, out int 超级消耗);
        response.Parameters.TryReadDic((byte)ParameterCode.Pre6, out int silver);
        response.Parameters.TryReadDic((byte)ParameterCode.Pre4, out IList refineGain);
        response.Parameters.TryReadDic((byte)ParameterCode.Pre5, out IList unsavedGain);
        CanRefine = canRefine;
        SuperPrice = silver;
        // Resets first so the flag ends true only when this reply carries a non-empty unsaved
        // list.
        HasUnsaved = false;
        // Clearing before filling makes each reply replace the rows instead of adding to them.
        RefineGain.Clear();
        UnsavedGain.Clear();
        if (refineGain != null && refineGain.Count > 0)
        {
            foreach (IntItem item in refineGain)
            {
                var gainObject = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
                // An Id missing from the GainObject table is logged and skipped, so the list can
                // have fewer rows than the reply.
                if (gainObject == null)
                {
                    Debug.LogErrorFormat("炼化属性不存在 {0}", item.Id);
                    continue;
                }

                RefineGain.Add(new GainItemViewModel(gainObject.Name, gainObject.ToPanelString(item.V)));
            }
        }

        if (unsavedGain != null && unsavedGain.Count > 0)
        {
            HasUnsaved = true;
            foreach (IntItem item in unsavedGain)
            {
                var gainObject = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
                if (gainObject == null)
                {
                    Debug.LogErrorFormat("炼化属性不存在 {0}", item.Id);
                    continue;
                }

                UnsavedGain.Add(new GainItemViewModel(gainObject.Name, gainObject.ToPanelString(item.V)));
            }
        }

        // Colours compare the server amount with the local threshold. For example, RealAmount1 =
        // 12 against 高级炼化消耗 = 10 gives green, while 8 gives red.
        RealAmount1 = 高级消耗;
        RealAmount2 = 超级消耗;
        if (RealAmount1 >= 高级炼化消耗)
        {
            TextColor1 = Color.green;
        }
        else
        {
            TextColor1 = Color.red;
        }

        if (RealAmount2 >= 超级炼化消耗)
        {
            TextColor2 = Color.green;
        }
        else
        {
            TextColor2 = Color.red;
        }
    }

    /// <summary>
    /// 装备列表
    /// </summary>
    /// <param name="response"></param>
    private void 武将_装备_列表(EventData response)
    {
        response.Parameters.TryReadDic((byte)ParameterCode.Pre1, out IList equipmentList);
        foreach (Dictionary<byte, object> item in equipmentList)
        {
            item.TryReadDic(1, out EquipmentPartTypeCode part);
            item.TryReadDic(2, out byte level);

            var vm = EquipmentList.FirstOrDefault(p => p.Part == part);
            if (vm != null)
            {
                // Finds the table row matching both part and level. If no row matches, null is
                // passed to SetBaseMeta.
                var baseMeta = MetaTable<EquipmentObject>.ItemList.FirstOrDefault(p => p.Part == vm.Part && p.Level == level);
                vm.SetBaseMeta(baseMeta);
            }
        }

        // Reselecting the selected item pushes its refreshed meta into the header through SetMeta.
        var selected = EquipmentList.FirstOrDefault(p => p.Selected);
        if (selected != null)
        {
            OnClickEquipment(selected);
        }
    }

    #region 属性

    public bool SuperRefine
    {
        get => _superRefine;
        set => SetProperty(ref _superRefine, value, nameof(SuperRefine));
    }

    public bool EnhanceRefine
    {
        get => _enhanceRefine;
        set => SetProperty(ref _enhanceRefine, value, nameof(EnhanceRefine));
    }

    public ICommand ClickPropMeta1
    {
        get => _clickPropMeta1;
        set => SetProperty(ref _clickPropMeta1, value, nameof(ClickPropMeta1));
    }

    public ICommand ClickPropMeta2
    {
        get => _clickPropMeta2;
        set => SetProperty(ref _clickPropMeta2, value, nameof(ClickPropMeta2));
    }

    public Color TextColor1
    {
        get => _textColor1;
        set => SetProperty(ref _textColor1, value, nameof(TextColor1));
    }

    public Color TextColor2
    {
        get => _textColor2;
        set => SetProperty(ref _textColor2, value, nameof(TextColor2));
    }

    public int RealAmount1
    {
        get => _realAmount1;
        set => SetProperty(ref _realAmount1, value, nameof(RealAmount1));
    }

    public int RealAmount2
    {
        get => _realAmount2;
        set => SetProperty(ref _realAmount2, value, nameof(RealAmount2));
    }

    public int RealAmount3
    {
        get => _realAmount3;
        set => SetProperty(ref _realAmount3, value, nameof(RealAmount3));
    }

    #endregion

    /// <summary>
    /// Builds one item for every part enum value except the __MAX_NUM sentinel. vm is declared
    /// inside the loop, so each click command captures its own item.
    /// </summary>
    protected override void OnStart()
    {
        EquipmentList.Clear();
        foreach (EquipmentPartTypeCode item in Enum.GetValues(typeof(EquipmentPartTypeCode)))
        {
            if (item == EquipmentPartTypeCode.__MAX_NUM)
                continue;
            var vm = new Assets.Scripts.视图.EquipmentItemViewModel(item);
            vm.ClickCommand = new DelegateCommand(() => { OnClickEquipment(vm); });
            EquipmentList.Add(vm);
        }


        ClickEquipmentMeta = new DelegateCommand(ClickCurrent); //装备的信息

        // Each prop is found by exact Name. If no prop has that name, null is passed to
        // 视图_道具静态详情.Show.
        ClickPropMeta1 = new DelegateCommand(() =>
        {
            var propObject = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name == "九彩云龙珠");
            视图_道具静态详情.Show(propObject);
        });
        ClickPropMeta2 = new DelegateCommand(() =>
        {
            var propObject = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name == "高级九彩云龙珠");
            视图_道具静态详情.Show(propObject);
        });
    }

    protected override void OnShowStart()
    {
        // Preselection happens only when an equipment is already chosen. When no item has that
        // part, it falls back to the first item.
        EquipmentObject meta = UiState.SelectedAnimalEquipment;
        ModelName = UiState.SelectedAnimal.ModelMeta.Name;
        AnimalName = UiState.SelectedAnimal.AnimalName;
        if (meta != null)
        {
            var vm = EquipmentList.FirstOrDefault(p => p.Meta.Part == meta.Part) ?? EquipmentList.FirstOrDefault();
            OnClickEquipment(vm);
        }

        // Sends the selected general's Id; the reply is handled in 武将_装备_列表.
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

    /// <summary>
    /// Sends the selected part as a byte, so an item must already have been chosen through
    /// OnClickEquipment.
    /// </summary>
    public void 保存属性()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_装备_保存炼化属性, (byte)_selectedEquipment.Part);
    }

    /// <summary>
    /// Clears every Selected flag before setting one, so at most one item is marked.
    /// </summary>
    protected void OnClickEquipment(Assets.Scripts.视图.EquipmentItemViewModel vm)
    {
        foreach (Assets.Scripts.视图.EquipmentItemViewModel item in EquipmentList)
        {
            item.Selected = false;
        }

        vm.Selected = true;

        _selectedEquipment = vm;

        // Writes the shared UI state that 视图_武将装备详情 reads when it is shown.
        UiState.SelectedAnimalEquipment = vm.Meta;

        // Updates the header fields and resets HasUnsaved.
        SetMeta(vm.Meta); //当前装备信息
    }

    public void 炼化装备()
    {
        // Sends the part together with both checkbox flags; the super flag can be true only if the
        // enhanced flag is.
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_装备_炼化, (byte)_selectedEquipment.Part, EnhanceRefine, SuperRefine);
    }

    /// <summary>
    /// Turning enhanced refining off also turns super refining off, because super depends on
    /// enhanced.
    /// </summary>
    public void 设置高级炼化(bool result)
    {
        EnhanceRefine = result;
        if (!EnhanceRefine)
        {
            //强制取消超级炼化
            SuperRefine = false;
        }
    }

    /// <summary>
    /// Toggles super refining only while enhanced refining is on. Otherwise the click is ignored.
    /// </summary>
    public void 设置超级炼化()
    {
        if (EnhanceRefine)
        {
            SuperRefine = !SuperRefine;
        }
    }

    private void ClickCurrent()
    {
        // Builds a rich-text title with orange colour tags around the general's name and the part.
        // It uses the meta from the last SetMeta call.
        视图_装备库.Show($"武将<color=orange>{UiState.SelectedAnimal.AnimalName}</color>的<color=orange>{_meta.Part.ToString()}</color>",
            _meta, UiState.SelectedAnimal.Id);
    }

    /// <summary>
    /// Copies the chosen meta into the bound header properties. HasUnsaved goes false until the
    /// next refine-requirement reply sets it again.
    /// </summary>
    public void SetMeta(EquipmentObject meta)
    {
        _meta = meta;
        Id = _meta.Id;
        Level = _meta.Level;
        Name = _meta.Name;
        Sprite = _meta.Icon;
        HasUnsaved = false;
    }

    #region 通用界面

    private int _id;

    /// <summary>
    /// 装备的当前ID
    /// </summary>
    public int Id
    {
        get => _id;
        set => SetProperty(ref _id, value);
    }

    private int _targetGold;

    /// <summary>
    /// 目标等级 需要的金币
    /// </summary>
    public int TargetGold
    {
        get => _targetGold;
        set => SetProperty(ref _targetGold, value);
    }

    private Color _goldColor;

    /// <summary>
    /// 目标金币颜色
    /// </summary>
    public Color GoldColor
    {
        get => _goldColor;
        set => SetProperty(ref _goldColor, value);
    }

    private bool _selected;

    /// <summary>
    /// 被选中
    /// </summary>
    public bool Selected
    {
        get => _selected;
        set => SetProperty(ref _selected, value);
    }

    /// <summary>
    /// Filled from Pre6 of the refine-requirement reply.
    /// </summary>
    private int _superPrice;

    /// <summary>
    /// 超级炼化需要的游戏币
    /// </summary>
    public int SuperPrice
    {
        get => _superPrice;
        set => SetProperty(ref _superPrice, value);
    }

    /// <summary>
    /// Filled from Pre1 of the refine-requirement reply.
    /// </summary>
    private bool _canRefine;

    /// <summary>
    /// 可以炼化，所需材料都足够
    /// </summary>
    public bool CanRefine
    {
        get => _canRefine;
        set => SetProperty(ref _canRefine, value);
    }

    private bool _hasUnsaved;

    /// <summary>
    /// 有未储存物品
    /// </summary>
    public bool HasUnsaved
    {
        get => _hasUnsaved;
        set => SetProperty(ref _hasUnsaved, value);
    }

    private int _level;

    /// <summary>
    /// 装备当前等级
    /// </summary>
    public int Level
    {
        get => _level;
        set => SetProperty(ref _level, value);
    }

    private int _nextLevel;

    /// <summary>
    /// 下一等级
    /// </summary>
    public int NextLevel
    {
        get => _nextLevel;
        set => SetProperty(ref _nextLevel, value);
    }

    private string _name;

    /// <summary>
    /// 装备当前名字
    /// </summary>
    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    private string _sprite;

    /// <summary>
    /// 装备图标
    /// </summary>
    public string Sprite
    {
        get => _sprite;
        set => SetProperty(ref _sprite, value);
    }

    private ICommand _clickCommand;

    /// <summary>
    /// 点击装备（预留）
    /// </summary>
    public ICommand ClickCommand
    {
        get => _clickCommand;
        set => SetProperty(ref _clickCommand, value);
    }
    
    private ICommand _clickEquipmentMeta;

    /// <summary>
    /// Bound in OnStart to ClickCurrent, which opens 视图_装备库 for the current meta.
    /// </summary>
    public ICommand ClickEquipmentMeta
    {
        get => _clickEquipmentMeta;
        set => SetProperty(ref _clickEquipmentMeta, value);
    }
    #endregion
}
