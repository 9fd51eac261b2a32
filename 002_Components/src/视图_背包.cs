/*
 * Keeps a client-side view of the player's bag in step with server events and exposes it to data
 * binding. Awake builds a fixed pool of SlotViewModel objects in FullViewModelList. List, add,
 * update and delete events fill or reset slots in that pool, and OnAddPropVm and OnRemovePropVm
 * mirror each occupied slot into one of three category lists chosen by the item's
 * FunctionTypeName. A slot counts as empty when its Id is ObjectId.Empty, and each new item goes
 * to the first empty slot in pool order. After list, add, update and delete events, RefreshHash
 * recomputes an order-independent XOR hash and the used-slot count, and OnShowStart sends that
 * hash with the next 道具_列表 request; temporary items live in a separate list outside the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using Unity.Collections;
using UnityEngine;

public class 视图_背包 : BaseViewModel<视图_背包>
{
    /// <summary>
    /// Tab identifiers. OnClickInventoryNumber sends the byte value of 全部 or 临时 to the server, and
    /// OnShowStart treats any value below 全部, such as the default 0 of an unset field, as unset.
    /// </summary>
    public enum InventoryNumber : byte
    {
        全部 = 1,
        武将 = 2,
        装备 = 3,
        其他 = 4,

        临时 = 200,
    }
    /// <summary>
    /// XOR of every occupied slot's GetHash, seeded with 0xFA. RefreshHash rebuilds it, and
    /// OnShowStart sends it with each 道具_列表 request.
    /// </summary>
    private int _hash;

    /// <summary>
    /// Each listener added here is removed in OnDisable with the same handler, so a disabled view
    /// stops reacting to inventory and character events. Both lists must stay in step when a code
    /// is added.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.道具_列表,道具_列表);
        NetworkFactory.AddSubEventListener(SubEventCode.道具_刷新可用背包槽位,On道具_刷新可用背包槽位);
        NetworkFactory.AddSubEventListener(SubEventCode.道具_添加, 道具_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.道具_更新, 道具_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.道具_删除, 道具_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.角色_详情, 角色_详情);
        NetworkFactory.AddSubEventListener(SubEventCode.道具_临时_列表, On道具_临时_列表);
        NetworkFactory.AddSubEventListener(SubEventCode.道具_临时_添加, On道具_临时_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.道具_临时_删除, On道具_临时_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.道具_显示背包, On道具_显示背包);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_列表,道具_列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_刷新可用背包槽位,On道具_刷新可用背包槽位);
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_添加, 道具_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_更新, 道具_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_删除, 道具_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.角色_详情, 角色_详情);
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_临时_列表, On道具_临时_列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_临时_添加, On道具_临时_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_临时_删除, On道具_临时_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_显示背包, On道具_显示背包);
    }

    private void On道具_显示背包(EventData response)
    {

    }

    /// <summary>
    /// Removes the first temp slot whose Id matches parameter 1. Temp slots are not in
    /// FullViewModelList, so the bag hash and used-slot count are unaffected.
    /// </summary>
    private void On道具_临时_删除(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        var vmm = SlotViewModelListTemp.FirstOrDefault(p => p.Id == id);
        SlotViewModelListTemp.Remove(vmm);
    }

    private void On道具_临时_添加(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        GameUtils.TryReadDic(response.Parameters, 2, out short propTypeId);
        GameUtils.TryReadDic(response.Parameters, 3, out int amount);

        // The new slot's Index is the current count plus one; for example, with three temp items
        // present it gets Index 4.
        var vm = new SlotViewModel(SlotViewModelListTemp.Count+1);

        vm.ClickCommand = new DelegateCommand(() => OnClickTempItem(vm));
        vm.Locked = false;
        // Bind and lock are passed as false, because this event carries only id, type and amount
        // at keys 1 to 3.
        vm.SetModel(id, propTypeId, amount, false, false);
        SlotViewModelListTemp.Add(vm);
    }

    /// <summary>
    /// Only sends the request. Slot locks change when a 道具_刷新可用背包槽位 event arrives and reaches
    /// On道具_刷新可用背包槽位.
    /// </summary>
    public void 点击扩展背包按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.道具_刷新可用背包槽位);
    }

    /// <summary>
    /// Number of SlotViewModel objects that Awake builds. Changing it after Awake does not resize
    /// FullViewModelList.
    /// </summary>
    public int 背包槽位数量 = 198;
    /// <summary>
    /// Count of unlocked slots. It starts at 36 and is replaced by each 刷新可用背包槽位 call, and
    /// SlotViewModel.Reset reads it to decide whether an empty slot is locked.
    /// </summary>
    public int 可用槽位数量 = 36;

    /// <summary>
    /// Parameter 1 carries the new unlocked-slot count.
    /// </summary>
    private void On道具_刷新可用背包槽位(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters,1,out int freeSlotAmount);
        刷新可用背包槽位(freeSlotAmount);
    }

    /// <summary>
    /// Rebuilds the whole bag from a full item list. Each entry is a dictionary with the id at key
    /// 0, the type at 2, the amount at 3 and the bind flag at 4.
    /// </summary>
    void 道具_列表(EventData eventData)
    {
        GameUtils.TryReadDic(eventData.Parameters, 1, out IList props);
        var 道具表头列表 = new List<PropHeader>();
        foreach (Dictionary<byte, object> propItem in props)
        {
            GameUtils.TryReadDic(propItem, 0, out ObjectId id);
            GameUtils.TryReadDic(propItem, 2, out short propTypeId);
            GameUtils.TryReadDic(propItem, 3, out int amount);
            GameUtils.TryReadDic(propItem, 4, out bool isBind);
            // Entries whose type id has no PropObject in the meta table are dropped, which also
            // ensures that OnAddPropVm below sees a non-null Meta.
            var meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
            if (meta != null)
            {
                var propHeader = new PropHeader();
                propHeader.Id = id;
                propHeader.PropTypeId = propTypeId;
                propHeader.Amount = amount;
                propHeader.Bind = isBind;
                propHeader.FunctionName = meta.FunctionTypeName;
                道具表头列表.Add(propHeader);
            }
        }

        // Orders headers by FunctionName in descending ordinal order (y compared with x), so items
        // of the same function type land in adjacent slots; for example, names starting with 'B'
        // come before names starting with 'A'.
        道具表头列表.Sort((x, y) =>
        {
            return String.Compare(y.FunctionName, x.FunctionName, StringComparison.Ordinal);
        });

        // Every slot is reset before filling, so each slot's Id becomes ObjectId.Empty and the
        // n-th sorted header lands in the n-th pool slot.
        foreach (var viewModel in FullViewModelList)
        {
            viewModel.Reset();
        }

        SlotViewModelList1.Clear();
        SlotViewModelList2.Clear();
        SlotViewModelList3.Clear();

        foreach (var propHeader in 道具表头列表)
        {
            // When no empty slot remains, the loop logs and stops, so a list longer than the pool
            // is cut short.
            var emptySlotVm = GetSlotViewModelById(ObjectId.Empty);
            if (emptySlotVm == null)
            {
                Debug.LogFormat("背包已满");
                break;
            }

            emptySlotVm.SetModel(propHeader.Id, propHeader.PropTypeId, propHeader.Amount, propHeader.Bind,false);
            OnAddPropVm(emptySlotVm);
        }
        RefreshHash();
    }

    /// <summary>
    /// Copies player stats from parameter keys 2, 5, 16, 20, 22 and 31. The timestamp at key 16 is
    /// stored in _updatedAt and sent back with the next 角色_详情 request in OnShowStart.
    /// </summary>
    void 角色_详情(EventData response)
    {
        var p = response.Parameters;
        GameUtils.TryReadDic(p, 16, out _updatedAt);

        GameUtils.TryReadDic(p, 20, out int playerPower);
        GameUtils.TryReadDic(p, 22, out int totalPower);
        GameUtils.TryReadDic(p, 5, out int level);
        GameUtils.TryReadDic(p, 31, out byte stage);
        GameUtils.TryReadDic(p, 2, out int playerId);

        PlayerId = playerId;
        TotalPower = totalPower;
        PlayerPower = playerPower;
        Level = level;
        Stage = stage;
    }

    /// <summary>
    /// Applies a change to one existing item found by Id. An unknown Id changes nothing, but the
    /// hash is still recomputed.
    /// </summary>
    void 道具_更新(EventData eventData)
    {
        GameUtils.TryReadDic(eventData.Parameters, 1, out ObjectId id);
        GameUtils.TryReadDic(eventData.Parameters, 2, out int amount);
        GameUtils.TryReadDic(eventData.Parameters, 3, out bool isBind);
        GameUtils.TryReadDic(eventData.Parameters, 4, out bool isLocked);

        var svm = GetSlotViewModelById(id);
        if (svm != null)
        {
            svm.Amount = amount;
            svm.Bind = isBind;
            svm.Locked = isLocked;
            // A non-positive amount empties the slot. Reset sets Id to ObjectId.Empty, making the
            // slot a target for later additions, and OnRemovePropVm drops it from its category
            // list.
            if (svm.Amount <= 0)
            {
                svm.Reset();

                OnRemovePropVm(svm);
            }
        }
        RefreshHash();
    }

    /// <summary>
    /// Puts a new item in the first empty slot in pool order. If no slot is empty,
    /// GetSlotViewModelById returns null, SetModel is skipped and OnAddPropVm returns early, so the
    /// item is not shown.
    /// </summary>
    void 道具_添加(EventData eventData)
    {
        GameUtils.TryReadDic(eventData.Parameters, 1, out ObjectId id);
        GameUtils.TryReadDic(eventData.Parameters, 2, out short propTypeId);
        GameUtils.TryReadDic(eventData.Parameters, 3, out int amount);
        GameUtils.TryReadDic(eventData.Parameters, 4, out bool isBind);
        GameUtils.TryReadDic(eventData.Parameters, 5, out bool isLocked);
        var emptySlotVm = GetSlotViewModelById(ObjectId.Empty);
        emptySlotVm?.SetModel(id, propTypeId, amount, isBind, isLocked);
        OnAddPropVm(emptySlotVm);
        RefreshHash();
    }

    /// <summary>
    /// Empties the slot holding the given Id. With no match, the null-conditional and
    /// OnRemovePropVm's null check leave only the hash refresh.
    /// </summary>
    void 道具_删除(EventData eventData)
    {
        GameUtils.TryReadDic(eventData.Parameters, 1, out ObjectId id);
        var vm = GetSlotViewModelById(id);
        vm?.Reset();
        OnRemovePropVm(vm);
        RefreshHash();
    }

    /// <summary>
    /// Linear search over the whole pool that returns the first match, or null if there is none.
    /// Passing ObjectId.Empty finds the lowest-index empty slot.
    /// </summary>
    private SlotViewModel GetSlotViewModelById(ObjectId id)
    {
        return FullViewModelList.FirstOrDefault(p=>p.Id == id);
    }

    /// <summary>
    /// Files an occupied slot into one category list by Meta.FunctionTypeName: 武将之魂, 武将碎片 and 神将碎片
    /// go to SlotViewModelList1, 神兵 and 仙器 go to SlotViewModelList2, and anything else goes to
    /// SlotViewModelList3. Each matching test returns at once, so a slot lands in exactly one list.
    /// Meta must be non-null here.
    /// </summary>
    private void OnAddPropVm(SlotViewModel svm)
    {
        if (svm == null)
        {
            return;
        }

        if (svm.Meta.FunctionTypeName == "武将之魂" || svm.Meta.FunctionTypeName == "武将碎片" || svm.Meta.FunctionTypeName == "神将碎片")
        {
            SlotViewModelList1.Add(svm);
            return;
        }

        if (svm.Meta.FunctionTypeName == "神兵" || svm.Meta.FunctionTypeName == "仙器")
        {
            SlotViewModelList2.Add(svm);
            return;
        }

        SlotViewModelList3.Add(svm);
    }

    /// <summary>
    /// Checks all three lists rather than re-deriving the category. This keeps it working after
    /// Reset has cleared the slot's Meta, and callers run Reset before calling this.
    /// </summary>
    protected void OnRemovePropVm(SlotViewModel svm)
    {
        if (svm == null)
        {
            return;
        }

        if (SlotViewModelList1.Contains(svm))
        {
            SlotViewModelList1.Remove(svm);
        }

        if (SlotViewModelList2.Contains(svm))
        {
            SlotViewModelList2.Remove(svm);
        }

        if (SlotViewModelList3.Contains(svm))
        {
            SlotViewModelList3.Remove(svm);
        }
    }

    /// <summary>
    /// XOR makes the result independent of slot order, so the same items in different slots give
    /// the same hash. For example, items A and B give 0xFA ^ A.GetHash() ^ B.GetHash() whichever
    /// slots they sit in. The same pass counts occupied slots for UsedSlotAmount.
    /// </summary>
    private void RefreshHash()
    {
        _hash = 0xFA;
        var usedAmount = 0;
        foreach (var item in FullViewModelList.Where(p => p.Id != ObjectId.Empty).ToList())
        {
            _hash ^= item.GetHash();
            usedAmount++;
        }

        UsedSlotAmount = usedAmount;
    }

    /// <summary>
    /// Replaces the temp list with fresh slot objects indexed from 1 in arrival order, reading keys
    /// 0, 2, 3, 4 and 5 of each dictionary. It then switches the displayed tab to 临时.
    /// </summary>
    void On道具_临时_列表(EventData response)
    {
        SlotViewModelListTemp.Clear();
        GameUtils.TryReadDic(response.Parameters, 1, out IList temp);
        
        var index = 0;
        foreach (Dictionary<byte,object> propDictionary in temp)
        {
            index ++;
            var vm = new SlotViewModel(index);
            vm.ClickCommand = new DelegateCommand(() => OnClickTempItem(vm));
            vm.Locked = false;
            GameUtils.TryReadDic(propDictionary, 0, out ObjectId objectId);
            GameUtils.TryReadDic(propDictionary, 2, out short propTypeId);
            GameUtils.TryReadDic(propDictionary, 3, out int amount);
            GameUtils.TryReadDic(propDictionary, 4, out bool isBind);
            GameUtils.TryReadDic(propDictionary, 5, out bool isLocked);
            vm.SetModel(objectId, propTypeId, amount, isBind,isLocked);
            SlotViewModelListTemp.Add(vm);
        }

        CurrentInventory = InventoryNumber.临时;
    }

    /// <summary>
    /// Parsed entry of a 道具_列表 event. It is kept only long enough to sort by FunctionName before
    /// the slots are filled.
    /// </summary>
    class PropHeader
    {
        public ObjectId Id;
        public short PropTypeId;
        public int Amount;
        public bool Bind;
        public string FunctionName;
    }

    /// <summary>
    /// One bag or temp slot bound to the UI. Index is its 1-based position and decides whether
    /// Reset locks it, and an Id equal to ObjectId.Empty marks the slot as empty. Properties with
    /// setters raise change notification through SetProperty, while the plain fields Index, Id,
    /// Meta, PropTypeId and InventorySubType do not.
    /// </summary>
    public class SlotViewModel : BindableObject
    {
        public List<byte> ActionList = new List<byte>();

        public SlotViewModel(int index)
        {
            Index = index;
            IsUiReady = false;
        }

        /// <summary>
        /// Fills the slot from a prop id and type. Meta is looked up by type id; when found, it
        /// supplies Sprite and Quality and shows the amount only for stackable types (Stack &gt;
        /// 1). For 神兵 or 仙器, Label comes from the SBObject or XQObject with a matching PropTypeId
        /// and stays null when none matches. IsUiReady is set to true last, after every other
        /// property has been assigned.
        /// </summary>
        public void SetModel(ObjectId id,int propTypeId,int amount,bool isBind,bool isLock)
        {
            Id = id;
            Amount = amount;
            PropTypeId = propTypeId;
            Level = 0;
            Locked = false;
            Bind = isBind;
            ShowAmount = false;
            ShowSBLabel = false;
            ShowXQLabel = false;
            Label = "";
            Meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId);
            if (Meta == null)
            {
                Debug.LogFormat("not found prop meta by id={0},{1}", propTypeId,MetaTable<PropObject>.ItemList.Count);
            }
            else
            {
                Sprite = Meta.Icon;
                Quality = Meta.Quality;

                if (Meta.Stack > 1)
                {
                    ShowAmount = true;
                }

                if (Meta.FunctionTypeName == "神兵")
                {
                    var sb = MetaTable<SBObject>.ItemList.FirstOrDefault(p=>p.PropTypeId==Meta.Id);
                    var label = sb?.DisplayName;
                    Label = label;

                    ShowSBLabel = true;
                }
                else if (Meta.FunctionTypeName == "仙器")
                {
                    var xq = MetaTable<XQObject>.ItemList.FirstOrDefault(p=>p.PropTypeId==Meta.Id);
                    var label = xq?.DisplayName;
                    Label = label;

                    ShowXQLabel = true;
                }
            }

            ActionList.Clear();

            IsUiReady = true;
        }

        /// <summary>
        /// Returns the slot to the empty state. Id becomes ObjectId.Empty, so
        /// GetSlotViewModelById(ObjectId.Empty) can pick this slot again.
        /// </summary>
        public void Reset()
        {
            Sprite = "";

            IsUiReady = false;

            Id = ObjectId.Empty;
            Amount = 0;
            Level = 0;
            Bind = false;
            ShowSBLabel = false;
            ShowXQLabel = false;
            ShowAmount = false;

            Quality = QualityTypeCode.None;
            Meta = null;

            ActionList.Clear();
            // The lock follows the 1-based Index against the bag's current 可用槽位数量, read through
            // BaseViewModel<视图_背包>.Instance. With a count of 36, Index 36 stays unlocked and Index
            // 37 is locked.
            if (Index <= BaseViewModel<视图_背包>.Instance.可用槽位数量)
            {
                Locked = false;

            }
            else
            {
                Locked = true;
            }

        }

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        private string _sprite;
        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }

        public int Index;
        public ObjectId Id;
        public PropObject Meta;

        private bool _isUiReady;

        public bool IsUiReady
        {
            get { return _isUiReady; }
            set { SetProperty(ref _isUiReady, value); }
        }

        private bool _selected;

        public bool Selected
        {
            get { return _selected; }
            set
            {
                SetProperty(ref _selected, value);
            }
        }

        public byte InventorySubType;
        public int PropTypeId;

        private int _amount;

        public int Amount
        {
            get { return _amount; }
            set { SetProperty(ref _amount, value); }
        }

        private QualityTypeCode _quality;

        public QualityTypeCode Quality
        {
            get { return _quality; }
            set { SetProperty(ref _quality, value); }
        }

        private byte _level;

        public byte Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value); }
        }

        private bool _locked;
        public bool Locked
        {
            get { return _locked; }
            set { SetProperty(ref _locked, value); }
        }

        private bool _bind;

        public bool Bind
        {
            get { return _bind; }
            set { SetProperty(ref _bind, value); }
        }

        private bool _showAmount;
        public bool ShowAmount
        {
            get { return _showAmount; }
            set { SetProperty(ref _showAmount, value); }
        }

        private bool _showSBLabel;
        public bool ShowSBLabel
        {
            get { return _showSBLabel; }
            set { SetProperty(ref _showSBLabel, value); }
        }

        private bool _showXQLabel;
        public bool ShowXQLabel
        {
            get { return _showXQLabel; }
            set { SetProperty(ref _showXQLabel, value); }
        }

        private string _label;
        public string Label
        {
            get { return _label; }
            set { SetProperty(ref _label, value); }
        }
        
        /// <summary>
        /// Combines the id and amount, so a change in either one changes the bag hash. It is the
        /// same in every process, as PropEntity.GetHash.
        /// </summary>
        public int GetHash()
        {
            // 0xFA is XORed in once per slot. Together with RefreshHash's 0xFA seed, n occupied
            // slots leave 0xFA in the total only when n is even.
            return 0xFA ^ Id.GetHashCode() ^ Amount.GetHashCode();
        }
    }

    /// <summary>
    /// The category lists hold the same SlotViewModel objects as FullViewModelList, not copies.
    /// 道具_列表 rebuilds them, and OnAddPropVm and OnRemovePropVm keep them in step.
    /// </summary>
    public ObservableList<SlotViewModel> SlotViewModelList1 { get; } = new ObservableList<SlotViewModel>();
    public ObservableList<SlotViewModel> SlotViewModelList2 { get; } = new ObservableList<SlotViewModel>();
    public ObservableList<SlotViewModel> SlotViewModelList3 { get; } = new ObservableList<SlotViewModel>();
    /// <summary>
    /// Temp slots are separate objects with their own click command and are not part of
    /// FullViewModelList.
    /// </summary>
    public ObservableList<SlotViewModel> SlotViewModelListTemp { get; } = new ObservableList<SlotViewModel>();
    /// <summary>
    /// The fixed pool of all bag slots, in Index order, built once in Awake. Slots are found here
    /// by Id.
    /// </summary>
    public List<SlotViewModel> FullViewModelList { get; } = new List<SlotViewModel>();

    /// <summary>
    /// Last timestamp from a 角色_详情 event (key 16), sent with the next 角色_详情 request. It holds the
    /// default DateTime until the first event arrives.
    /// </summary>
    private DateTime _updatedAt;

    /// <summary>
    /// Builds 背包槽位数量 slots with Index 1 to 198, each wired to OnClickItem. It then applies the
    /// initial 可用槽位数量 so every empty slot gets its lock state before any server data arrives.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        FullViewModelList.Clear();
        for (int iX = 1; iX <= 背包槽位数量; iX++)
        {
            var vm = new SlotViewModel(iX);
            vm.ClickCommand = new DelegateCommand(() => OnClickItem(vm));
            FullViewModelList.Add(vm);
        }

        刷新可用背包槽位(可用槽位数量);
    }


    private InventoryNumber _currentInventory;
    private ObjectId _id;
    private int _usedSlotAmount;
    private int _freeSlotAmount;
    private int _userId;
    private int _playerId;
    private string _playerName;
    private int _characterType;
    private int _level;
    private byte _stage;
    private int _exp;
    private int _expMax;
    private byte _mapId;
    private byte _x;
    private byte _y;

    /// <summary>
    /// Tab shown by the view. Tab clicks set it locally, and it switches to 临时 when a temp list
    /// arrives.
    /// </summary>
    public InventoryNumber CurrentInventory
    {
        get { return _currentInventory; }
        set { SetProperty(ref _currentInventory, value); }
    }

    public ObjectId Id
    {
        get { return _id; }
        set { SetProperty(ref _id, value); }
    }

    public int UsedSlotAmount
    {
        get { return _usedSlotAmount; }
        set { SetProperty(ref _usedSlotAmount, value); }
    }

    public int FreeSlotAmount
    {
        get { return _freeSlotAmount; }
        set { SetProperty(ref _freeSlotAmount, value); }
    }

    /// <summary>
    /// Of the player properties from here on, 角色_详情 assigns PlayerId, Level, Stage, TotalPower and
    /// PlayerPower, and OnShowStart assigns ModelName.
    /// </summary>
    public int UserId
    {
        get { return _userId; }
        set { SetProperty(ref _userId, value); }
    }

    public int PlayerId
    {
        get { return _playerId; }
        set { SetProperty(ref _playerId, value); }
    }

    public string PlayerName
    {
        get { return _playerName; }
        set { SetProperty(ref _playerName, value); }
    }

    public int CharacterType
    {
        get { return _characterType; }
        set { SetProperty(ref _characterType, value); }
    }

    public int Level
    {
        get { return _level; }
        set { SetProperty(ref _level, value); }
    }

    public byte Stage
    {
        get { return _stage; }
        set { SetProperty(ref _stage, value); }
    }

    public int Exp
    {
        get { return _exp; }
        set { SetProperty(ref _exp, value); }
    }

    public int ExpMax
    {
        get { return _expMax; }
        set { SetProperty(ref _expMax, value); }
    }

    public byte MapId
    {
        get { return _mapId; }
        set { SetProperty(ref _mapId, value); }
    }

    public byte X
    {
        get { return _x; }
        set { SetProperty(ref _x, value); }
    }

    public byte Y
    {
        get { return _y; }
        set { SetProperty(ref _y, value); }
    }

    public int HatLevel
    {
        get { return _hatLevel; }
        set { SetProperty(ref _hatLevel, value); }
    }

    public int ShoeLevel
    {
        get { return _shoeLevel; }
        set { SetProperty(ref _shoeLevel, value); }
    }

    public int ClothLevel
    {
        get { return _clothLevel; }
        set { SetProperty(ref _clothLevel, value); }
    }

    public int WeaponLevel
    {
        get { return _weaponLevel; }
        set { SetProperty(ref _weaponLevel, value); }
    }

    public int NecklaceLevel
    {
        get { return _necklaceLevel; }
        set { SetProperty(ref _necklaceLevel, value); }
    }

    public string ShoeSprite
    {
        get { return _shoeSprite; }
        set { SetProperty(ref _shoeSprite, value); }
    }

    public string HatSprite
    {
        get { return _hatSprite; }
        set { SetProperty(ref _hatSprite, value); }
    }

    public string ClothSprite
    {
        get { return _clothSprite; }
        set { SetProperty(ref _clothSprite, value); }
    }

    public string WeaponSprite
    {
        get { return _weaponSprite; }
        set { SetProperty(ref _weaponSprite, value); }
    }

    public string NecklaceSprite
    {
        get { return _necklaceSprite; }
        set { SetProperty(ref _necklaceSprite, value); }
    }

    public string ModelName
    {
        get { return _modelName; }
        set { SetProperty(ref _modelName, value); }
    }

    public int TotalPower
    {
        get { return _totalPower; }
        set { SetProperty(ref _totalPower, value); }
    }

    public int PlayerPower
    {
        get { return _playerPower; }
        set { SetProperty(ref _playerPower, value); }
    }

    /// <summary>
    /// Sets both the stored count and the bound FreeSlotAmount, then walks the pool with a 0-based
    /// counter, leaving a slot unlocked while the counter is at most totalFreeSlot. Empty slots are
    /// then Reset, which sets Locked again from the slot's 1-based Index against 可用槽位数量, so 可用槽位数量
    /// must be assigned first. Occupied slots keep the counter-based result.
    /// </summary>
    private void 刷新可用背包槽位(int totalFreeSlot)
    {
        可用槽位数量 = totalFreeSlot;
        FreeSlotAmount = totalFreeSlot;
        var idx = 0;
        foreach (var item in FullViewModelList)
        {
            if (idx <= totalFreeSlot)
            {
                item.Locked = false;
            }
            else
            {
                item.Locked = true;
            }

            if (item.Id == ObjectId.Empty)
            {
                item.Reset();
            }
            idx++;
        }
    }

    private ICommand _clickInventory1;
    private ICommand _clickInventory2;
    private ICommand _clickInventory3;
    private ICommand _clickInventory4;
    private ICommand _clickInventory5;
    private ICommand _clickInventory6;
    private ICommand _clickInventory7;
    private ICommand _clickInventory8;
    private int _hatLevel;
    private int _shoeLevel;
    private int _clothLevel;
    private int _weaponLevel;
    private int _necklaceLevel;
    private string _shoeSprite;
    private string _hatSprite;
    private string _clothSprite;
    private string _weaponSprite;
    private string _necklaceSprite;
    private string _modelName;
    private int _totalPower;
    private int _playerPower;
    private ICommand _clickInventoryTemp;
    public ICommand ClickInventory1
    {
        get { return _clickInventory1; }
        set
        {
            SetProperty(ref _clickInventory1, value);
        }
    }
    public ICommand ClickInventory2
    {
        get { return _clickInventory2; }
        set
        {
            SetProperty(ref _clickInventory2, value);
        }
    }
    public ICommand ClickInventory3
    {
        get { return _clickInventory3; }
        set
        {
            SetProperty(ref _clickInventory3, value);
        }
    }
    public ICommand ClickInventory4
    {
        get { return _clickInventory4; }
        set
        {
            SetProperty(ref _clickInventory4, value);
        }
    }
    public ICommand ClickInventory5
    {
        get { return _clickInventory5; }
        set
        {
            SetProperty(ref _clickInventory5, value);
        }
    }
    public ICommand ClickInventory6
    {
        get { return _clickInventory6; }
        set
        {
            SetProperty(ref _clickInventory6, value);
        }
    }
    public ICommand ClickInventory7
    {
        get { return _clickInventory7; }
        set
        {
            SetProperty(ref _clickInventory7, value);
        }
    }
    public ICommand ClickInventory8
    {
        get { return _clickInventory8; }
        set
        {
            SetProperty(ref _clickInventory8, value);
        }
    }

    public ICommand ClickInventoryTemp
    {
        get { return _clickInventoryTemp; }
        set
        {
            SetProperty(ref _clickInventoryTemp, value);
        }
    }

    /// <summary>
    /// Binds the four tab buttons and the temp tab to OnClickInventoryNumber, each with its
    /// InventoryNumber.
    /// </summary>
    protected override void OnStart()
    {
        ClickInventory1 = new DelegateCommand(() => OnClickInventoryNumber(InventoryNumber.全部));
        ClickInventory2 = new DelegateCommand(() => OnClickInventoryNumber(InventoryNumber.武将));
        ClickInventory3 = new DelegateCommand(() => OnClickInventoryNumber(InventoryNumber.装备));
        ClickInventory4 = new DelegateCommand(() => OnClickInventoryNumber(InventoryNumber.其他));

        ClickInventoryTemp = new DelegateCommand(() => OnClickInventoryNumber(InventoryNumber.临时));
    }


    /// <summary>
    /// Only 全部 and 临时 notify the server, sending the enum's byte value (1 or 200). The other tabs
    /// switch CurrentInventory locally over data already held in the category lists.
    /// </summary>
    private void OnClickInventoryNumber(InventoryNumber number)
    {
        if (number == InventoryNumber.全部 || number == InventoryNumber.临时)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.道具_显示背包,(byte) number);
        }
        CurrentInventory = number;
    }

    /// <summary>
    /// Stores the chosen equipment in UiState before opening the equipment view. The view's title
    /// embeds the hero name and the equipment part inside orange rich-text color tags.
    /// </summary>
    protected void OnClickEquipment(EquipmentObject meta)
    {
        Assets.Scripts.UiState.SelectedPlayerEquipment = meta;
        DDebug.Log(Assets.Scripts.UiState.SelectedPlayerEquipment.Name);
        视图_装备库.Show($"角色<color=orange>{HeroManager.HeroName}</color>的<color=orange>{meta.Part}</color>",meta,ObjectId.Empty);
    }

    /// <summary>
    /// Requests fresh data each time the view starts showing. The bag list request carries the
    /// current _hash, the 角色_详情 request carries _updatedAt, and the temp list is requested only if
    /// the temp tab was the current one.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.道具_列表,_hash);

        ModelName = HeroManager.CharacterMeta.ModelMeta.Name;

        NetworkFactory.SendOperationEvent(OperationEventCode.角色_属性, 123);
        NetworkFactory.SendOperationEvent(OperationEventCode.角色_详情, _updatedAt);
        if (CurrentInventory == InventoryNumber.临时)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.道具_临时_列表);
        }

        // An unset tab, such as the default 0 on first show, falls back to 全部.
        if (CurrentInventory < InventoryNumber.全部)
        {
            CurrentInventory = InventoryNumber.全部;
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

    /// <summary>
    /// Single selection: every pool slot is deselected before the clicked one is selected. The
    /// detail view opens only for an occupied slot, but UiState.SelectedPropId is always set, to
    /// ObjectId.Empty when the slot is empty.
    /// </summary>
    private void OnClickItem(SlotViewModel vm)
    {
        foreach (var item in FullViewModelList)
        {
            item.Selected = false;
        }
        vm.Selected = true;
        //显示道具详情视图
        if (vm.Id != ObjectId.Empty)
        {
            视图_道具实例详情.Show(vm.Id,vm.Meta,ObjectId.Empty,true);
        }

        Assets.Scripts.UiState.SelectedPropId = vm.Id;
    }

    /// <summary>
    /// Empty temp slots ignore clicks. Otherwise the item's Id is sent with 道具_移动模板道具包裹, and the
    /// temp list is not changed here.
    /// </summary>
    private void OnClickTempItem(SlotViewModel vm)
    {
        if (vm.Id != ObjectId.Empty)
        {
            //请领临时道具
            NetworkFactory.SendOperationEvent(OperationEventCode.道具_移动模板道具包裹,vm.Id);
        }
    }

    /// <summary>
    /// Switches to the 全部 tab first, which also sends 道具_显示背包, then asks the server to sort the
    /// bag. This method changes no slot itself.
    /// </summary>
    public void 整理背包()
    {
        OnClickInventoryNumber(InventoryNumber.全部);
        NetworkFactory.SendOperationEvent(OperationEventCode.道具_背包整理);
    }

}
