/*
 * Lists the prop items the server returns for one animal id and lets the player open a selected
 * item's details. Either static Show overload stores titles, a prop name or an equipment type and
 * part, and AnimalId on the shared Instance, then calls its View's Show; OnShowStart turns that
 * stored state into the 武将_背包_列表 request. The reply replaces ViewModelList, resolving each row's
 * type id against MetaTable<PropObject>. Later 道具_更新 and 道具_删除 events change or remove rows by
 * ObjectId. Listeners are added in OnEnable and removed in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common;
using Peppermint.DataBinding;
using MongoDB.Bson;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Code;
using UnityEngine;

public class 视图_武将背包 : BaseViewModel<视图_武将背包> // 道具使用
{
    /// <summary>
    /// Looked up by PropObject.Name in OnShowStart; when a prop matches, only its id is sent and
    /// the equipment type and part are not.
    /// </summary>
    private string _propName;
    /// <summary>
    /// Sent as key 3 only when _propName matches no prop; the name-based Show does not reset it, so
    /// it keeps the value from the last equipment-based call.
    /// </summary>
    private EquipmentPartTypeCode _part;
    private EquipmentTypeCode _equipmentType;
    
    /// <summary>
    /// Sent as key 4 unless it equals ObjectId.Empty, and passed to the detail view when a row is
    /// clicked.
    /// </summary>
    public ObjectId AnimalId;

    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// One row of the list; Id is the key that update and delete events use to find the row.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public readonly PropObject Meta;
        public ObjectId Id;
        private ICommand _clickCommand;
        private string _sprite;
        private int _amount;
        private bool _showAmount;
        private bool _showSBLabel;
        private bool _showXQLabel;
        private string _label;
        public ItemViewModel(ObjectId id, PropObject meta, int amount)
        {
            this.Id = id;
            this.Meta = meta;
            this.Amount = amount;
            Sprite = Meta.Icon;
            ShowAmount = false;
            ShowSBLabel = false;
            ShowXQLabel = false;
            Label = "";

            // The count is shown only for stackable props: Stack 2 or more shows it, Stack 1 hides
            // it even though Amount still holds the value.
            if (Meta.Stack > 1)
            {
                ShowAmount = true;
            }

            // Takes the first SBObject whose PropTypeId equals this prop's Id; if none exists,
            // Label becomes null but ShowSBLabel is still set.
            if (Meta.FunctionTypeName == "神兵")
            {
                SBObject sbObj = MetaTable<SBObject>.ItemList.FirstOrDefault(p => p.PropTypeId == Meta.Id);
                Label = sbObj?.DisplayName;
                ShowSBLabel = true;
            }
            else if (Meta.FunctionTypeName == "仙器")
            {
                XQObject xqObj = MetaTable<XQObject>.ItemList.FirstOrDefault(p => p.PropTypeId == Meta.Id);
                Label = xqObj?.DisplayName;
                ShowXQLabel = true;
            }
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public string Sprite
        {
            get
            {
                return _sprite;
            }
            set { SetProperty(ref _sprite, value); }
        }

        public int Amount
        {
            get
            {
                return _amount;
            }
            set { SetProperty(ref _amount, value); }
        }

        public bool ShowAmount
        {
            get
            {
                return _showAmount;
            }
            set { SetProperty(ref _showAmount, value); }
        }
        public bool ShowSBLabel
        {
            get { return _showSBLabel; }
            set { SetProperty(ref _showSBLabel, value); }
        }
        public bool ShowXQLabel
        {
            get { return _showXQLabel; }
            set { SetProperty(ref _showXQLabel, value); }
        }

        public string Label
        {
            get { return _label; }
            set { SetProperty(ref _label, value); }
        }
    }

    private string _title1;
    private string _title2;

    public string Title1
    {
        get => _title1;
        set => SetProperty(ref _title1, value);
    }

    public string Title2
    {
        get => _title2;
        set => SetProperty(ref _title2, value);
    }
       /// <summary>
       /// Assigning this public field directly goes around SetProperty, so bindings are not
       /// notified; PageTab's setter does notify them.
       /// </summary>
       public AnimalInventoryPageTab _pageTab;

    public void ClickPageTab(string tabName)
    {
        // An unknown tab name falls back to the enum's default value, so ClickPageTab("Foo")
        // selects the member whose value is 0.
        if (!Enum.TryParse(tabName, out AnimalInventoryPageTab result))
        {
            result = default(AnimalInventoryPageTab);
        }

        PageTab = result;
    }

    public AnimalInventoryPageTab PageTab
    {
        get => _pageTab;
        set => SetProperty(ref _pageTab, value);
    }

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.武将_背包_列表, On武将_背包_列表);
        NetworkFactory.AddSubEventListener(SubEventCode.道具_更新, 道具_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.道具_删除, 道具_删除);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_背包_列表, On武将_背包_列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_更新, 道具_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_删除, 道具_删除);
    }
    
    void 道具_更新(EventData eventData)
    {
        GameUtils.TryReadDic<ObjectId>(eventData.Parameters, 1, out var id);
        GameUtils.TryReadDic<Int32>(eventData.Parameters, 2, out var amount);

        // Only the first row with this id changes; an id that is not in the list is ignored.
        var item = ViewModelList.FirstOrDefault(p => p.Id == id);
        if (item != null)
        {
            item.Amount = amount;
        }
    }

    void 道具_删除(EventData eventData)
    {
        GameUtils.TryReadDic<ObjectId>(eventData.Parameters, 1, out var id);

        // Removes only the first row with a matching id; ids that are not listed are ignored.
        var item = ViewModelList.FirstOrDefault(p => p.Id == id);
        if (item != null)
        {
            ViewModelList.Remove(item);
        }
    }
    
    // 服务器返回 参数1，道具列表  A table 每一行是一个Key，Value为 IDictionary<byte, object> 结构如下
    // [Key = 0] 道具ID；[Key = 2] 类型Id；[KeY = 3] 数量；
    void On武将_背包_列表(EventData response)
    {
        // The list is cleared before the refill, so each reply replaces the whole list and does
        // not add to it; the type id is read as Int16 and widened to int.
        GameUtils.TryReadDic<IList>(response.Parameters, 1, out var valueList);

        ViewModelList.Clear();
        foreach (Dictionary<byte, object> item in valueList)
        {
            GameUtils.TryReadDic<ObjectId>(item, 0, out var id);
            GameUtils.TryReadDic<Int32>(item, 3, out var amount);
            GameUtils.TryReadDic<Int16>(item, 2, out var propTypeId);

            AddItem(id, propTypeId, amount);
        }
    }

    void AddItem(ObjectId id, int propTypeId, int amount)
    {
        // A type id with no PropObject is logged and skipped, so the list can be shorter than the
        // server's reply.
        var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
        if (meta == null)
        {
            Debug.LogErrorFormat("道具_角色使用道具列表 找不到道具 {0}", propTypeId);
            return;
        }

        var vm = new ItemViewModel(id, meta, amount);
        // The lambda captures this vm, so each row's command opens the details of its own item.
        vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));
        ViewModelList.Add(vm);
    }

    void OnClickItem(ItemViewModel vm)
    {
        视图_道具实例详情.Show(vm.Id, vm.Meta, AnimalId, true);
    }

    public static void Show(string title1, string title2, string propName, ObjectId animalId)
    {
        Instance.AnimalId = animalId;
        Instance.Title1 = title1;
        Instance.Title2 = title2;
        // Only the name is set here; _equipmentType and _part keep their earlier values and are
        // sent only if this name matches no prop.
        Instance._propName = propName;
        Instance.View.Show(true);
    }

    public static void Show(string title1, string title2, EquipmentTypeCode equipmentType, EquipmentPartTypeCode part, ObjectId animalId = default)
    {
        Instance.AnimalId = animalId;
        Instance.Title1 = title1;
        Instance.Title2 = title2;
        // Cleared so that a name left by an earlier name-based call cannot override the type and
        // part given here.
        Instance._propName = "";
        Instance._part = part;
        Instance._equipmentType = equipmentType;
        Instance.View.Show(true);
    }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        // Example: a _propName matching prop 42 with a set AnimalId sends {1: 42, 4: id}; a name
        // with no match sends {2: type, 3: part, 4: id}. Key 4 is left out for ObjectId.Empty.
        var dic = new Dictionary<byte, object>();

        var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name == _propName); //获取道具_英雄使用道具
        if (meta != null)
        {
            dic.Add((byte)1, meta.Id);
        }
        else
        {
            dic.Add((byte)2, this._equipmentType);
            dic.Add((byte)3, this._part);
        }
        
        if(AnimalId != ObjectId.Empty)
        {
            dic.Add((byte)4, AnimalId);
        }
        NetworkFactory.SendOperationEventByDic(OperationEventCode.武将_背包_列表, dic);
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
}
