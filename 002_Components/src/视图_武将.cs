/*
 * Drives a Unity data-binding panel that lists the player's AnimalItemViewModel entries, tracks
 * one selected entry, and exposes that entry's details, equipment slots, spells, gains and team
 * memberships as bindable properties. Control flows in a loop through the network layer: user
 * actions and show events send operation events, and the server's replies come back as sub-events
 * whose handlers, registered in OnEnable and removed in OnDisable, rebuild the lists and fields.
 * Selecting an entry through OnClickItem fires a detail request and an equipment request, and
 * their replies land in UpdateInfo and in 武将_装备_列表. The selected entry is shared through
 * _selectedViewModel and UiState.SelectedAnimal. EquipmentType decides both how the equipment
 * slots are drawn and what clicking a slot does.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using Assets.Scripts;
using Assets.Scripts.视图;

/// <summary>
/// The class holds the whole list, and it also carries the selected entry's detail fields (Id,
/// Level, Ap, Star and the rest) as its own properties. One instance therefore always describes
/// whichever entry UpdateInfo last processed.
/// </summary>
public class 视图_武将 : BaseViewModel<视图_武将>
{
    /// <summary>
    /// Snapshot of the last seen Ap, Sp and HpMax for one id. UpdateInfo compares fresh values
    /// against it to decide whether to show a change message, then overwrites the snapshot.
    /// </summary>
    private class AnimalAlertInfo
    {
        public ObjectId AnimalId;
        public string AnimalName;
        public int HpMax;
        public int Sp;
        public int Ap;
    }

    public void 武将改名()
    {
        视图_武将_改名.Show();
    }

    /// <summary>
    /// The same eight codes and handlers are removed in OnDisable, so server replies only reach
    /// this view while it is enabled. Any new handler added here needs a matching removal there.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.武将_列表, 武将_列表);
        NetworkFactory.AddSubEventListener(SubEventCode.武将_删除, 武将_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.武将_添加, 武将_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.武将_详情, 武将_详情);
        NetworkFactory.AddSubEventListener(SubEventCode.武将_设置参战, 武将_设置参战);
        NetworkFactory.AddSubEventListener(SubEventCode.武将_设置跟随, 武将_设置跟随);
        NetworkFactory.AddSubEventListener(SubEventCode.武将_装备_列表, 武将_装备_列表);
        NetworkFactory.AddSubEventListener(SubEventCode.武将_阵容_列表, On武将_阵容_列表);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_列表, 武将_列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_删除, 武将_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_添加, 武将_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_详情, 武将_详情);
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_设置参战, 武将_设置参战);
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_设置跟随, 武将_设置跟随);
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_装备_列表, 武将_装备_列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_阵容_列表, On武将_阵容_列表);
    }
    /// <summary>
    /// Cleared and rebuilt in full on every team-list reply.
    /// </summary>
    public ObservableList<TeamItemViewModel> TeamList { get; set; } = new ObservableList<TeamItemViewModel>();
    /// <summary>
    /// Rebuilt in full by 武将_列表 and shrunk by 武将_删除. Entries are matched across rebuilds by Id,
    /// never by object reference.
    /// </summary>
    public ObservableList<AnimalItemViewModel> ViewModelList { get; set; } = new ObservableList<AnimalItemViewModel>();
    /// <summary>
    /// Both spell lists are cleared on every UpdateInfo. FixSpells comes from static metadata
    /// chosen by Star and Quality, while RandomSpells comes from server key 14.
    /// </summary>
    public ObservableList<AnimalSpellViewModel> FixSpells { get; } = new ObservableList<AnimalSpellViewModel>();
    public ObservableList<AnimalSpellViewModel> RandomSpells { get; } = new ObservableList<AnimalSpellViewModel>();
    public ObservableList<GainItemViewModel> GainList { get; } = new ObservableList<GainItemViewModel>();
	
	/// <summary>
	/// Passed unchanged with every list request, in OnShowStart and in 武将_添加.
	/// </summary>
	private int _hash;
	/// <summary>
	/// Backing fields for the five slot objects. OnStart creates these objects and also puts them
	/// into EquipmentList.
	/// </summary>
	private EquipmentItemViewModel _武器;
	private EquipmentItemViewModel _项链;
	private EquipmentItemViewModel _衣服;
	private EquipmentItemViewModel _护腿;
	private EquipmentItemViewModel _靴子;
	private ICommand _切换普通装备按钮;
	private ICommand _切换神兵按钮;
	private ICommand _切换仙器按钮;
	private ICommand _切换属性按钮;
	private ICommand _切换天赋技能按钮;
	private ICommand _切换洗练技能按钮;
	private ICommand _点击洗练技能按钮;
    /// <summary>
    /// Holds the same five slot objects as the 武器..靴子 properties, in a fixed order. Reply handlers
    /// find a slot by its Part.
    /// </summary>
    public ObservableList<EquipmentItemViewModel> EquipmentList { get; set; } = new ObservableList<EquipmentItemViewModel>();
	private bool _canUpQuality6;
	private bool _canUpQuality7;
	private bool _canUpStar;
	private bool _isfengHou;
	private byte _heroRank;
	/// <summary>
	/// Keyed by entry id. UpdateInfo adds an entry the first time it sees attributes for an id, and
	/// this class never removes one.
	/// </summary>
	private Dictionary<ObjectId, AnimalAlertInfo> _animalAlertInfoList = new Dictionary<ObjectId, AnimalAlertInfo>();

    /// <summary>
    /// Parameter 1 is a list of team dictionaries: key 1 is the team type, key 2 the enabled flag,
    /// key 3 the member list. Each member carries id, level, name and type id under keys 1 to 4.
    /// </summary>
    private void On武将_阵容_列表(EventData response)
    {
        TeamList.Clear();
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);
        foreach (Dictionary<byte, object> item in list)
        {
            GameUtils.TryReadDic(item, 1, out AnimalTeamTypeCode teamType);
            GameUtils.TryReadDic(item, 2, out bool isEnable);
            GameUtils.TryReadDic(item, 3, out IList memberlist);
            var vm = new TeamItemViewModel();
            vm.TeamTypeCode = teamType;
            // The two known team types get fixed display names. Any other type falls back to its
            // enum name.
            if (teamType== AnimalTeamTypeCode.一号阵容)
                vm.TeamName = "阵容一(最多5个武将)";
            else if (teamType == AnimalTeamTypeCode.二号阵容)
                vm.TeamName = "阵容二(最多10个武将)";
            else
                vm.TeamName = teamType.ToString();
            vm.IsEnable = isEnable;
            // vm is declared inside the loop body, so each closure captures its own team and each
            // button toggles the team it belongs to.
            vm.ClickCommand = new DelegateCommand(() => { OnClickTeamItem(vm); }); 
            foreach (Dictionary<byte, object> member in memberlist)
            {
                GameUtils.TryReadDic(member, 1, out ObjectId id);
                GameUtils.TryReadDic(member, 2, out int level);
                GameUtils.TryReadDic(member, 3, out string animalName);
                GameUtils.TryReadDic(member, 4, out short animalTypeId);
                // A member whose type id has no AnimalObject row is dropped silently, so a team
                // can show fewer members than the server sent.
                AnimalObject meta = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p => p.Id == animalTypeId);
                if (meta != null)
                {
                    var memberVm = new MemberItemViewModel();
                    memberVm.Id = id;
                    memberVm.Level = level;
                    memberVm.AnimalName = animalName;
                    memberVm.AnimalTypeId = animalTypeId;
                    memberVm.AnimalTypeId = animalTypeId;
                    memberVm.Sprite = meta.PrefabModel.IconPrefab;
                    memberVm.ClickCommand = new DelegateCommand(() => { OnClickTeamMemberItem(memberVm); });
                    vm.MemberList.Add(memberVm);
                }
            }
            TeamList.Add(vm);
        }
    }

    /// <summary>
    /// Id and AnimalTypeId are plain fields, so changing them raises no binding notification. Only
    /// the properties that go through SetProperty update the UI.
    /// </summary>
    public class MemberItemViewModel : BindableObject
    {
        public ObjectId Id;
        public short AnimalTypeId;
        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }
        private int _level;
        public int Level
        {
            get => _level;
            set => SetProperty(ref _level, value);
        }
        private string _animalName;
        public string AnimalName
        {
            get => _animalName;
            set => SetProperty(ref _animalName, value);
        }
        private string _sprite;
        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }
    }
    
    public class TeamItemViewModel : BindableObject
    {
        public AnimalTeamTypeCode TeamTypeCode;
        public ObservableList<MemberItemViewModel> MemberList { get; set; } = new ObservableList<MemberItemViewModel>();
        private string _teamName;
        public string TeamName
        {
            get => _teamName;
            set => SetProperty(ref _teamName, value);
        }
        private bool _isEnable;
        public bool IsEnable
        {
            get => _isEnable;
            set => SetProperty(ref _isEnable, value);
        }
        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }
    }

    private void OnClickTeamMemberItem(MemberItemViewModel memberVm)
    {
        视图_冒泡消息.ShowMessage("我是:<color=red>" + memberVm.AnimalName + "</color>");
    }

    /// <summary>
    /// Sends the inverse of the current IsEnable for the selected entry, so the click acts as a
    /// toggle. This method leaves IsEnable unchanged. The displayed state only changes when a new
    /// team list arrives in On武将_阵容_列表. It needs _selectedViewModel to be set.
    /// </summary>
    private void OnClickTeamItem(TeamItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_设置阵容, _selectedViewModel.Id, vm.TeamTypeCode, !vm.IsEnable);
    }

    /// <summary>
    /// Resets every slot first, so any part missing from this reply shows as empty instead of
    /// keeping the previous entry's equipment.
    /// </summary>
    private void 武将_装备_列表(EventData response)
    {
        foreach (var item in EquipmentList)
        {
            item.Reset();
        }

        GameUtils.TryReadDic(response.Parameters, 1, out IList list);
        foreach (Dictionary<byte, object> item in list)
        {
            GameUtils.TryReadDic(item, 1, out EquipmentPartTypeCode part);
            // Each entry gives part, level and two short values. The inline comments mark them as
            // the required 神兵 and 仙器 values.
            GameUtils.TryReadDic(item, 2, out byte level);
            GameUtils.TryReadDic(item, 3, out short sbz);//装备需要神兵值
            GameUtils.TryReadDic(item, 4, out short xqz);//装备需要仙器值
            // Parts that match none of the five slots are ignored.
            var vm = EquipmentList.FirstOrDefault(p => p.Part == part);
            if (vm != null)
            {
                // The metadata row is matched on both part and level and can be null. It is passed
                // to SetMeta unchanged.
                EquipmentObject meta = MetaTable<EquipmentObject>.ItemList.FirstOrDefault(p => p.Part == vm.Part && p.Level == level);
                vm.SetMeta(meta,sbz, xqz);
                // Redraws the slot with the currently chosen EquipmentType, so the reply respects
                // the tab the user is on.
                vm.显示装备(EquipmentType);
            }
        }
    }

    /// <summary>
    /// Clears Active on every list entry before setting the matching one, so at most one entry is
    /// marked. The panel's own Active takes isActive whether or not the id matches the displayed
    /// entry.
    /// </summary>
    private void 武将_设置参战(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        GameUtils.TryReadDic(response.Parameters, 2, out bool isActive);
        foreach (AnimalItemViewModel item in ViewModelList)
        {
            item.Active = false;
        }
        AnimalItemViewModel vm = ViewModelList.FirstOrDefault(p => p.Id == id);
        if (vm != null)
            vm.Active = isActive;
        Active = isActive;
    }

    private void 武将_设置跟随(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        GameUtils.TryReadDic(response.Parameters, 2, out bool isFollow);
        // Only applied when the reply concerns the entry currently shown in the detail fields.
        if (Id == id)
            IsFollow = isFollow;

    }

    private void 武将_删除(EventData response)
    {
        // A reply without an id is ignored entirely.
        if (!GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id))
        {
            return;
        }
        AnimalItemViewModel vm = ViewModelList.FirstOrDefault(p => p.Id == id);
        if (vm != null)
        {
            ViewModelList.Remove(vm);
        }
        // Selection always moves to the first remaining entry, even when a different entry was
        // deleted. If the list is now empty, OnClickItem(null) only clears selection flags and
        // _selectedViewModel becomes null.
        _selectedViewModel = ViewModelList.FirstOrDefault();
        OnClickItem(_selectedViewModel);
    }

    private void 武将_添加(EventData response)
    {
        // Rather than inserting locally, it requests the full list again. 武将_列表 then rebuilds the
        // list and restores the selection by id.
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_列表, _hash);
    }

    private void 武将_详情(EventData response)
    {
        // The detail payload must carry the id under key 0. Otherwise the whole reply is skipped.
        if (GameUtils.TryReadDic(response.Parameters, 0, out ObjectId id))
        {
            UpdateInfo(response.Parameters);
        }
    }

    private void 武将_列表(EventData response)
    {
        GameLog.Info("武将列表");
        ViewModelList.Clear();
        // Unlike the other handlers, this reads key 1 through the indexer and a cast rather than
        // TryReadDic, so the reply has to carry a list of dictionaries there.
        foreach (Dictionary<byte, object> item in (IList)response.Parameters[1])
        {
            GameUtils.TryReadDic(item, 0, out ObjectId id);
            AnimalItemViewModel vm = new AnimalItemViewModel(id);
            // Each iteration has its own vm, so every row's command selects that row.
            vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });

            vm.Update(item);
            ViewModelList.Add(vm);
        }

        // The rebuilt entries are new objects, so the previous selection is found again by Id.
        // With no previous selection the first entry is chosen. If the old id is gone, nothing is
        // reselected.
        AnimalItemViewModel selectedViewModel = null;
        if (_selectedViewModel != null)
        {
            selectedViewModel = ViewModelList.FirstOrDefault(p => p.Id == _selectedViewModel.Id);
        }
        else
        {
            selectedViewModel = ViewModelList.FirstOrDefault();
        }

        if (selectedViewModel != null)
        {
            OnClickItem(selectedViewModel);
        }
    }

    public void 添加经验值()
    {
        // Opens the bag view for the selected entry's id, filtered by the item name passed as the
        // third argument. It needs a selection.
        视图_武将背包.Show("武将<color=orange>" + _selectedViewModel.AnimalName + "</color>可用的",
            "<color=orange>" + "武将经验丹" + "</color>"
            , "武将经验丹"
            , _selectedViewModel.Id);
    }



    /// <summary>
    /// Re-finds the selected entry by id in the current list and selects it again. If the id is no
    /// longer there, OnClickItem(null) clears all selection flags.
    /// </summary>
    private void OnAnimalUpdated(EventData eventData)
    {
        if (_selectedViewModel != null)
        {
            AnimalItemViewModel selectedViewModel = null;
            selectedViewModel = ViewModelList.FirstOrDefault(p => p.Id == _selectedViewModel.Id);
            OnClickItem(selectedViewModel);
        }
    }

    public void 删除武将()
    {

        // This and the following action methods only send a request keyed by the selected id, and
        // each needs a non-null _selectedViewModel. Any visible change comes later through the
        // reply handlers registered in OnEnable.
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_删除, _selectedViewModel.Id);
    }

    public void 献祭武将()
    {

        NetworkFactory.SendOperationEvent(OperationEventCode.武将_献祭, _selectedViewModel.Id);
    }

    public void 武将升星()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_升星, _selectedViewModel.Id);
    }

    public void 武将飞升_神将()
    {
        // Both 飞升 variants use the same operation and differ only in the target quality, which is
        // sent as a byte.
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_飞升, _selectedViewModel.Id, (byte)AnimalQualityTypeCode.神将);
    }
    public void 武将飞升_仙将()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_飞升, _selectedViewModel.Id, (byte)AnimalQualityTypeCode.仙将);
    }


    public void 修炼_气血()
    {
        // The five 修炼 methods share one operation code, and the AnimalEntityCode argument picks
        // which stat is trained.
        NetworkFactory.SendOperationEvent(OperationEventCode.修炼, _selectedViewModel.Id, AnimalEntityCode.Hp);
    }
    public void 修炼_速度()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.修炼, _selectedViewModel.Id, AnimalEntityCode.Sp);
    }
    public void 修炼_伤害()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.修炼, _selectedViewModel.Id, AnimalEntityCode.Ap);
    }
    public void 修炼_物理免伤()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.修炼, _selectedViewModel.Id, AnimalEntityCode.AntiPhysical);
    }
    public void 修炼_法术免伤()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.修炼, _selectedViewModel.Id, AnimalEntityCode.AntiMagic);
    }
    private void OnTestAdd(OperationResponse response)
    {
    }

    /// <summary>
    /// Records the slot's metadata in UiState first, then branches on EquipmentType. For 神兵 or 仙器,
    /// a filled slot opens the item detail with drop hidden and an unequip action, while an empty
    /// slot opens the bag filtered by type and part. Every other type, 普通装备 included, opens the
    /// 武将装备升级 graph node instead.
    /// </summary>
    protected void OnClickEquipment(EquipmentItemViewModel vm)
    {
        UiState.SelectedAnimalEquipment = vm.Meta;
        if (EquipmentType == EquipmentTypeCode.神兵)
        {
            if (vm.HasSB)
            {
                视图_道具实例详情.显示静态道具(
                    MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == vm.sbMeta.PropTypeId), true);
                视图_道具实例详情.Instance.ShowDrop = false;
                视图_道具实例详情.Instance.卸下Action = 卸下神兵;
                // Also asks the server for a quick view of this part and equipment type, sent as
                // two bytes.
                NetworkFactory.SendOperationEvent(OperationEventCode.武将_快速查看, (byte)vm.Part, (byte)EquipmentType);
            }
            else
            {
                // Reads UiState.SelectedAnimal, which OnClickItem keeps equal to
                // _selectedViewModel.
                视图_武将背包.Show("武将<color=orange>" + UiState.SelectedAnimal.AnimalName + "</color>可用的",
                    "<color=orange>" + EquipmentTypeCode.神兵 + "</color> <color=orange>" + vm.Part + "</color>"
                    , EquipmentTypeCode.神兵
                    , vm.Part
                    , UiState.SelectedAnimal.Id);
            }

        }
        else if (EquipmentType == EquipmentTypeCode.仙器)
        {
            if (vm.HasXQ)
            {
                视图_道具实例详情.显示静态道具(
                    MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == vm.xqMeta.PropTypeId), true);
                视图_道具实例详情.Instance.ShowDrop = false;
                视图_道具实例详情.Instance.卸下Action = 卸下仙器;
                NetworkFactory.SendOperationEvent(OperationEventCode.武将_快速查看, (byte)vm.Part, (byte)EquipmentType);
            }
            else
            {
                视图_武将背包.Show("武将<color=orange>" + UiState.SelectedAnimal.AnimalName + "</color>可用的",
                    "<color=orange>" + EquipmentTypeCode.仙器 + "</color> <color=orange>" + vm.Part + "</color>"
                    , EquipmentTypeCode.仙器
                    , vm.Part
                    , UiState.SelectedAnimal.Id);
            }
        }
        else
        {
            GraphNodeLoader.LoadNode("武将", "武将装备升级");
            return;
        }
    }

    private void 卸下神兵(EquipmentPartTypeCode vmPart)
    {
        // Only the part is sent, with no entry id. Both unequip methods are installed as 卸下Action
        // on the detail view.
        NetworkFactory.SendOperationEvent(OperationEventCode.神兵卸装, (byte)vmPart);
    }

    private void 卸下仙器(EquipmentPartTypeCode vmPart)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.仙器卸装, (byte)vmPart);
    }

    public void SetAnimalActive(bool isActive)
    {
        // Returns nothing directly. The reply reaches 武将_设置参战, which updates the list flags and
        // Active.
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_设置参战, _selectedViewModel.Id, isActive);
    }

    public void SetAnimalFollow(bool isFollow)
    {
        // The reply reaches 武将_设置跟随, which updates IsFollow only when it matches the displayed
        // entry.
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_设置跟随, _selectedViewModel.Id, isFollow);
    }

    private void OnAnimalList(OperationResponse response)
    {

    }



    /// <summary>
    /// Clears Selected on every entry before the null check, so passing null leaves nothing
    /// highlighted and sends no requests.
    /// </summary>
    private void OnClickItem(AnimalItemViewModel vm)
    {
        foreach (var item in ViewModelList)
        {
            item.Selected = false;
        }

        if (vm == null)
            return;
        vm.Selected = true;

        // Sets _selectedViewModel before the second send, which reads it. UiState.SelectedAnimal
        // is what the equipment and bag views consult.
        _selectedViewModel = vm;
        UiState.SelectedAnimal = vm;

        // The two replies arrive separately, at 武将_详情 (which fills the detail fields through
        // UpdateInfo) and at 武将_装备_列表.
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_详情, vm.Id);
        //获取武将的装备信息
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_装备_列表, _selectedViewModel.Id);
    }

    public EquipmentItemViewModel 武器
    {
        get => _武器;
        set => SetProperty(ref _武器, value);
    }

    public EquipmentItemViewModel 项链
    {
        get => _项链;
        set => SetProperty(ref _项链, value);
    }

    public EquipmentItemViewModel 衣服
    {
        get => _衣服;
        set => SetProperty(ref _衣服, value);
    }

    public EquipmentItemViewModel 护腿
    {
        get => _护腿;
        set => SetProperty(ref _护腿, value);
    }

    public EquipmentItemViewModel 靴子
    {
        get => _靴子;
        set => SetProperty(ref _靴子, value);
    }

    public ICommand 切换普通装备按钮
    {
        get => _切换普通装备按钮;
        set => SetProperty(ref _切换普通装备按钮, value);
    }

    public ICommand 切换神兵按钮
    {
        get => _切换神兵按钮;
        set => SetProperty(ref _切换神兵按钮, value);
    }

    public ICommand 切换仙器按钮
    {
        get => _切换仙器按钮;
        set => SetProperty(ref _切换仙器按钮, value);
    }

    public ICommand 切换属性按钮
    {
        get => _切换属性按钮;
        set => SetProperty(ref _切换属性按钮, value);
    }

    public ICommand 切换天赋技能按钮
    {
        get => _切换天赋技能按钮;
        set => SetProperty(ref _切换天赋技能按钮, value);
    }

    public ICommand 切换洗练技能按钮
    {
        get => _切换洗练技能按钮;
        set => SetProperty(ref _切换洗练技能按钮, value);
    }

    public ICommand 点击洗练技能按钮
    {
        get => _点击洗练技能按钮;
        set => SetProperty(ref _点击洗练技能按钮, value);
    }

    /// <summary>
    /// Clears EquipmentList first, so calling it again does not leave duplicate slots. Each slot
    /// command reads its property at click time, so a slot object replaced later is still the one
    /// passed to OnClickEquipment.
    /// </summary>
    protected override void OnStart()
    {
        EquipmentList.Clear();
        武器 = new EquipmentItemViewModel(EquipmentPartTypeCode.武器);
        项链 = new EquipmentItemViewModel(EquipmentPartTypeCode.项链);
        衣服 = new EquipmentItemViewModel(EquipmentPartTypeCode.衣服);
        护腿 = new EquipmentItemViewModel(EquipmentPartTypeCode.护腿);
        靴子 = new EquipmentItemViewModel(EquipmentPartTypeCode.靴子);

        武器.ClickCommand = new DelegateCommand(() => { OnClickEquipment(武器); });
        项链.ClickCommand = new DelegateCommand(() => { OnClickEquipment(项链); });
        衣服.ClickCommand = new DelegateCommand(() => { OnClickEquipment(衣服); });
        护腿.ClickCommand = new DelegateCommand(() => { OnClickEquipment(护腿); });
        靴子.ClickCommand = new DelegateCommand(() => { OnClickEquipment(靴子); });

        EquipmentList.Add(武器);
        EquipmentList.Add(项链);
        EquipmentList.Add(衣服);
        EquipmentList.Add(护腿);
        EquipmentList.Add(靴子);

        // The three equipment buttons only change EquipmentType and redraw the slots. The three
        // tab buttons only change PageTab.
        切换普通装备按钮 = new DelegateCommand(() => { 切换装备类型(EquipmentTypeCode.普通装备); });
        切换神兵按钮 = new DelegateCommand(() => { 切换装备类型(EquipmentTypeCode.神兵); });
        切换仙器按钮 = new DelegateCommand(() => { 切换装备类型(EquipmentTypeCode.仙器); });
        切换属性按钮 = new DelegateCommand(() => { ClickAnimalPageTab(AnimalPageTab.属性); });
        切换天赋技能按钮 = new DelegateCommand(() => { ClickAnimalPageTab(AnimalPageTab.天赋技能); });
        切换洗练技能按钮 = new DelegateCommand(() => { ClickAnimalPageTab(AnimalPageTab.洗练技能); });
        点击洗练技能按钮 = new DelegateCommand(点击技能洗练按钮);
    }

    /// <summary>
    /// Backed by byte, so the values are 0, 1 and 2 in declaration order.
    /// </summary>
    public enum AnimalPageTab : byte
    {
        属性,
        天赋技能,
        洗练技能
    }
	
    /// <summary>
    /// Stores the type before redrawing. OnClickEquipment and the equipment reply both read
    /// EquipmentType later.
    /// </summary>
    public void 切换装备类型(EquipmentTypeCode  equipmentType)
    {
        EquipmentType = equipmentType;
        foreach (var item in EquipmentList)
        {
            item.显示装备(EquipmentType);
        }
    }

    public void ClickAnimalPageTab(AnimalPageTab tabName)
    {
        // The guide call is made only when switching to the 天赋技能 tab.
        PageTab = tabName;
        if (PageTab == AnimalPageTab.天赋技能)
        {
            GuideManager.ShowGuide(4);
        }
    }

    /// <summary>
    /// Does nothing without a selection. Below level 30 it only shows a message, so a level 29
    /// entry is refused and a level 30 entry opens the 技能洗练 node. The level comes from the list
    /// entry, which UpdateInfo keeps in sync.
    /// </summary>
    public void 点击技能洗练按钮()
    {
        if (_selectedViewModel == null)
            return;
        if (_selectedViewModel.Level < 30)
        {
            视图_冒泡消息.ShowMessage("武将30级后开启洗练技能");
            return;
        }

        GraphNodeLoader.LoadNode("武将", "技能洗练");
    }

    protected override void OnShowStart()
    {
        // Always requests the list. If something is already selected, detail and equipment are
        // requested at once as well, so the panel refreshes before the list reply arrives. That
        // reply then selects the entry again and sends both requests a second time.
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_列表, _hash);
        if (_selectedViewModel != null)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.武将_详情, _selectedViewModel.Id);
            NetworkFactory.SendOperationEvent(OperationEventCode.武将_装备_列表, _selectedViewModel.Id);
        }
    }

    protected override void OnShowFinished()
    {
        GuideManager.ShowGuide(200);
    }

    protected override void OnHideStart()
    {
    }

    protected override void OnHideFinished()
    {
    }

    /// <summary>
    /// Public despite the underscore name. It stays null until a list reply or a click selects an
    /// entry, and it is reset by deletion.
    /// </summary>
    public AnimalItemViewModel _selectedViewModel { get; set; } = null;

    public void 查看国服排行()
    {
        if (_selectedViewModel != null)
        {
            // Uses the entry's Meta id narrowed to short as the rank key.
            int animalType = _selectedViewModel.Meta.Id;
            视图_排行榜.ShowHeroRank((short)animalType);
        }
    }

    /// <summary>
    /// CanUpQuality6, CanUpQuality7 and CanUpStar are only computed in UpdateInfo, and only when
    /// the type's AnimalObject row exists.
    /// </summary>
    public bool CanUpQuality6
    {
        get => _canUpQuality6;
        set => SetProperty(ref _canUpQuality6, value);
    }

    public bool CanUpQuality7
    {
        get => _canUpQuality7;
        set => SetProperty(ref _canUpQuality7, value);
    }

    public bool CanUpStar
    {
        get => _canUpStar;
        set => SetProperty(ref _canUpStar, value);
    }

    /// <summary>
    /// 是否是封后武将 6条都升满了
    /// </summary>
    public bool IsfengHou
    {
        get => _isfengHou;
        set => SetProperty(ref _isfengHou, value);
    }
    /// <summary>
    /// 武将排名
    /// </summary>
    public byte HeroRank
    {
        get => _heroRank;
        set => SetProperty(ref _heroRank, value);
    }

    /// <summary>
    /// Reads every field from fixed byte keys of one reply dictionary. It then updates attributes
    /// with change messages, syncs the list entry's level, rebuilds both spell lists and the gain
    /// list, and derives the upgrade flags from star, quality and metadata.
    /// </summary>
    public void UpdateInfo(Dictionary<byte, object>  dic)
    {
        GameUtils.TryReadDic(dic, 0, out ObjectId id);
        GameUtils.TryReadDic(dic, 1, out short animalTypeId);
        GameUtils.TryReadDic(dic, 2, out string animalName);
        GameUtils.TryReadDic(dic, 3, out int level);
        GameUtils.TryReadDic(dic, 6, out long exp);
        GameUtils.TryReadDic(dic, 7, out long expMax);
        GameUtils.TryReadDic(dic, 10, out byte star);
        GameUtils.TryReadDic(dic, 20, out int fragment);
        GameUtils.TryReadDic(dic, 21, out int fragmentConsume);
        GameUtils.TryReadDic(dic, 4, out bool isactive);
        GameUtils.TryReadDic(dic, 22, out bool isFollow);
        GameUtils.TryReadDic(dic, 23, out int animalPower);
        GameUtils.TryReadDic(dic, 27, out byte xlAp);
        GameUtils.TryReadDic(dic, 25, out byte xlHp);
        GameUtils.TryReadDic(dic, 26, out byte xlSp);

        GameUtils.TryReadDic(dic, 28, out byte xlIdf);
        GameUtils.TryReadDic(dic, 29, out byte xlImf);
        GameUtils.TryReadDic(dic, 30, out byte quality);
        GameUtils.TryReadDic(dic, 32, out byte heroRank);

        HeroRank = heroRank;
        XL_AP = xlAp;
        XL_SP = xlSp;
        XL_HP = xlHp;
        XL_IDF = xlIdf;
        XL_IMF = xlImf;

        // Setting Id here also sets _id, which the alert lookup below reads.
        Id = id;
        IsFollow = isFollow;

        // Attributes change only when key 11 is present. Without it the previous values remain,
        // and so do the HpMax and MpMax used for the progress ratios below.
        if (GameUtils.TryReadDic(dic, 11, out CreatureAttribute att))
        {
            Ap = att.Ap;
            Sp = att.Sp;
            Hp = att.Hp;
            HpMax = att.HpMax;
            Mp = att.Mp;
            MpMax = att.MpMax;
            Df = att.Df;
            Mf = att.Mf;
            // The first sight of an id stores a baseline without messages. After that, each
            // changed stat shows old and new values and updates the baseline. For example, a
            // stored Ap of 100 and a new Ap of 120 show 100 and 120, and 120 is stored.
            if (_animalAlertInfoList.TryGetValue(_id, out var info))
            {
                //气血，速度，伤害
                if (info.Ap != Ap)
                {
                    视图_属性提升提示.ShowMessage("武将<color=orange>" + info.AnimalName + "</color>伤害", info.Ap, Ap, false);
                    info.Ap = Ap;
                }
                if (info.Sp != Sp)
                {
                    视图_属性提升提示.ShowMessage("武将<color=orange>" + info.AnimalName + "</color>速度", info.Sp, Sp, false);
                    info.Sp = Sp;
                }
                if (info.HpMax != HpMax)
                {
                    视图_属性提升提示.ShowMessage("武将<color=orange>" + info.AnimalName + "</color>血量", info.HpMax, HpMax, false);
                    info.HpMax = HpMax;
                }
            }
            else
            {
                // The stored name is taken only at this first sight and is reused in later
                // messages.
                _animalAlertInfoList.Add(_id,
                    new AnimalAlertInfo() { AnimalId = _id, HpMax = HpMax, Sp = Sp, Ap = Ap, AnimalName = animalName });
            }
        }

        // Keeps the list row's level in step with the detail reply, which 点击技能洗练按钮 depends on.
        AnimalItemViewModel vm = ViewModelList.FirstOrDefault(p => p.Id == id);
        if (vm != null)
            vm.Level = level;

        Level = level;
        AnimalType = animalTypeId;
        AnimalName = animalName;
        Level = level;
        Exp = exp;
        ExpMax = expMax;
        // Float division: Exp 50 and ExpMax 200 give 0.25. A zero maximum yields Infinity or NaN
        // rather than an exception.
        ExpProgress = (float)Exp / (float)ExpMax;
        HpProgress = (float)Hp / (float)HpMax;
        MpProgress = (float)Mp / (float)MpMax;

        //当前技能
        FixSpells.Clear();
        RandomSpells.Clear();
        // Key 14 holds ByteItem entries, with Id as the spell id and V as the level. Spells
        // without a SpellObject row are skipped. Only these spells get their icon set here.
        if (GameUtils.TryReadDic(dic, 14, out IList spells))
        {
            foreach (ByteItem item in spells)
            {
                SpellObject meta = MetaTable<SpellObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
                if (meta != null)
                {
                    AnimalSpellViewModel spell = new AnimalSpellViewModel(item.Id);
                    spell.Level = item.V;
                    spell.Sprite = meta.Icon;
                    spell.ShowLevel = true;
                    spell.UpdateSpellDesc();
                    spell.ClickCommand = new DelegateCommand(() =>
                    {
                        OnClickSpell(spell);
                    });
                    RandomSpells.Add(spell);
                }
            }
        }




        //天生属性
        GainList.Clear();
        // Key 12 holds IntItem entries, with Id as the gain id and V as the amount. An entry is
        // skipped when its metadata row is missing or its DisplayName equals the literal on the
        // next line.
        if (GameUtils.TryReadDic(dic, 12, out IList gains))
        {
            foreach (IntItem item in gains)
            {
                byte id2 = item.Id;
                int num = item.V;
                GainObject meta = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == id2);
                if (meta != null)
                {
                    if (meta.DisplayName == "未知")
                        continue;
                    GainList.Add(new GainItemViewModel(meta, num));
                }
            }
        }


        //显示模型
        Star = star;
        Fragment = fragment;
        FragmentConsume = fragmentConsume;
        Quality = (AnimalQualityTypeCode)quality;
        Debug.LogFormat("Quality is "+Quality.ToString());
        // Without an AnimalObject row for this type, Sprite, ModelName, FixSpells, Color and the
        // three upgrade flags keep their earlier values.
        AnimalObject meta1 = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p => p.Id == animalTypeId);
        if (meta1 != null)
        {
            ModelObject meta2 = meta1.PrefabModel;
            Sprite = meta2.IconPrefab;
            ModelName = meta1.PrefabModel.Name;
            List<ByteItem> fixSpellIds = new List<ByteItem>();
            // Star 0 to 4 selects the matching list. Star 5 selects Star5, or Star6 for 神将 or
            // Star7 for 仙将, so Star 5 with 仙将 uses Star7. A star above 5 leaves the list empty.
            if (Star == 0)
            {
                fixSpellIds = meta1.Star0;
            }
            else if (Star == 1)
            {
                fixSpellIds = meta1.Star1;
            }
            else if (Star == 2)
            {
                fixSpellIds = meta1.Star2;
            }
            else if (Star == 3)
            {
                fixSpellIds = meta1.Star3;
            }
            else if (Star == 4)
            {
                fixSpellIds = meta1.Star4;
            }
            else if (Star == 5)
            {
                fixSpellIds = meta1.Star5;
                if (Quality == AnimalQualityTypeCode.神将)
                {
                    fixSpellIds = meta1.Star6;
                }
                else if (Quality == AnimalQualityTypeCode.仙将)
                {
                    fixSpellIds = meta1.Star7;
                }
            }

            // Unlike the random spells, these ids are not checked against SpellObject before a
            // view model is built.
            foreach (ByteItem spellItem in fixSpellIds)
            {
                AnimalSpellViewModel spell = new AnimalSpellViewModel(spellItem.Id);
                spell.Level = spellItem.V;
                spell.ShowLevel = true;
                spell.UpdateSpellDesc();
                spell.ClickCommand = new DelegateCommand(() =>
                {
                    OnClickSpell(spell);
                });
                FixSpells.Add(spell);
            }

            Color = GameManager.Instance.GetCountryColor(meta1.Country);

            // Below 5 stars only CanUpStar is set. At 5 stars, a type whose base quality is 普通 can
            // reach 6 while still 普通, or reach 7 once 神将. A type whose base quality is 神将 can
            // reach 7 while 神将. Every other combination leaves all three flags false.
            CanUpQuality6 = false;
            CanUpQuality7 = false;
            CanUpStar = false;
            if (star < 5)
            {
                CanUpStar = true;
            }
            else if (meta1.Quality == AnimalQualityTypeCode.普通)
            {
                if (Quality == AnimalQualityTypeCode.普通)
                {
                    CanUpQuality6 = true;
                }
                else if (Quality == AnimalQualityTypeCode.神将)
                {
                    CanUpQuality7 = true;
                }
            }
            else if (meta1.Quality == AnimalQualityTypeCode.神将 && Quality == AnimalQualityTypeCode.神将)
            {
                CanUpQuality7 = true;
            }
        }
        // Active is applied regardless of whether the type metadata was found.
        Active = isactive;


        阵营加成 = 33;
        AnimalPower = animalPower;

        // IsfengHou depends only on the current Quality being 封后.
        if(Quality == AnimalQualityTypeCode.封后)
        {
            IsfengHou = true;
        }
        else
        {
            IsfengHou = false;
        }
       
    }

    /// <summary>
    /// Stores the spell in UiState before showing the description view, which is where that view
    /// reads it from.
    /// </summary>
    private void OnClickSpell(AnimalSpellViewModel vm)
    {
        Debug.LogFormat("点击了技能 " + vm.Meta.Name);

        UiState.SelectedAnimalSpell = vm;
        视图_武将技能介绍.Show();
    }

    /// <summary>
    /// The detail properties below all go through SetProperty on the backing fields at the end of
    /// the class, so assigning the same value again raises no change notification.
    /// </summary>
    public ObjectId Id
    {
        get => _id;
        set => SetProperty(ref _id, value);
    }

    public ICommand ClickCommand
    {
        get => _clickCommand;
        set => SetProperty(ref _clickCommand, value);
    }

    public bool IsFollow
    {
        get => _isFollow;
        set => SetProperty(ref _isFollow, value);
    }

    public bool Active
    {
        get => _active;
        set => SetProperty(ref _active, value);
    }

    public string AnimalName
    {
        get => _animalName;
        set => SetProperty(ref _animalName, value);
    }

    public string ModelName
    {
        get => _modelName;
        set => SetProperty(ref _modelName, value);
    }

    public int AnimalType
    {
        get => _animalType;
        set => SetProperty(ref _animalType, value);
    }

    public int Level
    {
        get => _level;
        set => SetProperty(ref _level, value);
    }

    public long Exp
    {
        get => _exp;
        set => SetProperty(ref _exp, value);
    }

    public long ExpMax
    {
        get => _expMax;
        set => SetProperty(ref _expMax, value);
    }

    public byte MapId
    {
        get => _mapId;
        set => SetProperty(ref _mapId, value);
    }

    public int Ap
    {
        get => _ap;
        set => SetProperty(ref _ap, value);
    }

    public int Mp
    {
        get => _mp;
        set => SetProperty(ref _mp, value);
    }

    public int Hp
    {
        get => _hp;
        set => SetProperty(ref _hp, value);
    }

    public int Sp
    {
        get => _sp;
        set => SetProperty(ref _sp, value);
    }

    public byte XL_SP
    {
        get => _XL_SP;
        set => SetProperty(ref _XL_SP, value);
    }

    public byte XL_AP
    {
        get => _XL_AP;
        set => SetProperty(ref _XL_AP, value);
    }

    public byte XL_HP
    {
        get => _XL_HP;
        set => SetProperty(ref _XL_HP, value);
    }

    public byte XL_IDF
    {
        get => _XL_IDF;
        set => SetProperty(ref _XL_IDF, value);
    }

    public byte XL_IMF
    {
        get => _XL_IMF;
        set => SetProperty(ref _XL_IMF, value);
    }

    public int HpMax
    {
        get => _hpMax;
        set => SetProperty(ref _hpMax, value);
    }

    public int MpMax
    {
        get => _mpMax;
        set => SetProperty(ref _mpMax, value);
    }

    public int Df
    {
        get => _df;
        set => SetProperty(ref _df, value);
    }

    public int Mf
    {
        get => _mf;
        set => SetProperty(ref _mf, value);
    }

    /// <summary>
    /// The three progress values are only written in UpdateInfo, as ratios of current to maximum.
    /// </summary>
    public float ExpProgress
    {
        get => _expProgress;
        set => SetProperty(ref _expProgress, value);
    }

    public float HpProgress
    {
        get => _hpProgress;
        set => SetProperty(ref _hpProgress, value);
    }

    public float MpProgress
    {
        get => _mpProgress;
        set => SetProperty(ref _mpProgress, value);
    }

    public int Star
    {
        get => _star;
        set => SetProperty(ref _star, value);
    }

    public int Fragment
    {
        get => _fragment;
        set => SetProperty(ref _fragment, value);
    }

    public string Sprite
    {
        get => _sprite;
        set => SetProperty(ref _sprite, value);
    }

    public int FragmentConsume
    {
        get => _fragmentConsume;
        set => SetProperty(ref _fragmentConsume, value);
    }

    public Color Color
    {
        get => _color;
        set => SetProperty(ref _color, value);
    }

    public AnimalQualityTypeCode Quality
    {
        get => _quality;
        set => SetProperty(ref _quality, value);
    }

    public float 阵营加成
    {
        get => _阵营加成;
        set => SetProperty(ref _阵营加成, value);
    }

    public int AnimalPower
    {
        get => _animalPower;
        set => SetProperty(ref _animalPower, value);
    }

    /// <summary>
    /// It starts at the enum's default value until 切换装备类型 is called, and both the slot drawing and
    /// OnClickEquipment depend on it.
    /// </summary>
    public EquipmentTypeCode EquipmentType
    {
        get => _equipmentType;
        set => SetProperty(ref _equipmentType, value);
    }

    public AnimalPageTab PageTab
    {
        get => _pageTab;
        set => SetProperty(ref _pageTab, value);
    }
	
    /// <summary>
    /// Backing fields for the detail properties above. They are written through their properties
    /// everywhere except for _id, which UpdateInfo reads directly after setting Id.
    /// </summary>
    private ObjectId _id;
    private ICommand _clickCommand;
    private bool _isFollow = false;
    private bool _active = false;
    private string _animalName;
    private string _modelName;
    private int _animalType;
    private int _level;
    private long _exp = 0;
    private long _expMax;
    private byte _mapId = 0;

    private int _ap = 0;
    private int _mp = 0;
    private int _hp;
    private int _sp;

    private byte _XL_SP;
    private byte _XL_AP;
    private byte _XL_HP;
    private byte _XL_IDF;
    private byte _XL_IMF;
	
    private int _hpMax;
    private int _mpMax;
    private int _df;
    private int _mf;

    private float _expProgress = 0;
    private float _hpProgress = 0;
    private float _mpProgress = 0;

    private int _star;
    private int _fragment;
    private string _sprite;
    private int _fragmentConsume;
    private Color _color;
    private AnimalQualityTypeCode _quality;

    private float _阵营加成;
    private int _animalPower;

    private EquipmentTypeCode _equipmentType;
    private AnimalPageTab _pageTab;
}
