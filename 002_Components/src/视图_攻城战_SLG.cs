/*
 * Drives the siege-war SLG screen. While enabled it listens for server sub-events and turns each
 * reply's parameter dictionary into bindable item view models held in observable lists. It sends
 * operation events when the user switches tabs, swipes the map or clicks an item. The outside map
 * is a fixed pool of twenty land cells created in OnStart; 更新区域 relabels them with the coordinates
 * of the current region, then region replies fill them by matching coordinates. Formation queues
 * live in three lists that a full refresh rebuilds and that add, update and delete events patch by
 * FormationId. A once-a-second coroutine advances formation progress and building countdowns
 * locally between server updates.
 */
using Doozy.Engine.UI.Serialization;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Newtonsoft.Json;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MEC;
using UnityEngine;
using ExitGames.Client.Photon;
using UnityEngine.AddressableAssets;

public class  视图_攻城战_SLG : BaseViewModel<视图_攻城战_SLG>
{
    private int _personalAttackedAmount;

    /// <summary>
    /// Mirrors PersonalAttackedFormationList.Count. Nothing derives it automatically, so every
    /// handler that changes that list assigns it again afterwards.
    /// </summary>
    public int PersonalAttackedAmount
    {
        get => _personalAttackedAmount;
        set => SetProperty(ref _personalAttackedAmount, value);
    }

    private int _factionAttackedAmount;

    /// <summary>
    /// Mirrors FactionAttackedFormationList.Count. It is reassigned by hand after every change to
    /// that list, the same way as the personal count.
    /// </summary>
    public int FactionAttackedAmount
    {
        get => _factionAttackedAmount;
        set => SetProperty(ref _factionAttackedAmount, value);
    }


    /// <summary>
    /// Each subscription here is undone one for one in OnDisable, which must pass the same handler
    /// method for the removal to match. A new event added here needs a matching removal line there.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_城内信息, OnSLG_城内信息);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_城外信息, OnSLG_城外信息);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_主城迁移成功, OnSLG_主城迁移成功);

        NetworkFactory.AddSubEventListener(SubEventCode.SLG_出征队列_全量刷新发送, OnSLG_更新出征队列);
        NetworkFactory.AddSubEventListener(SubEventCode.更新货币, 货币_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_建筑物_更新, OnSLG_建筑物更新);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_地块_更新, OnSLG_地块更新);
        Doozy.Engine.Message.AddListener<BattleStartMessage>(OnBattleStartMessage);
        Doozy.Engine.Message.AddListener<BattleEndMessage>(OnBattleEndMessage);

        NetworkFactory.AddSubEventListener(SubEventCode.SLG_出征队列_增加, OnSLG_出征队列_增加);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_出征队列_删除, OnSLG_出征队列_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_出征队列_更新, OnSLG_出征队列_更新);

        NetworkFactory.AddSubEventListener(SubEventCode.SLG_个人攻防队列_增加, OnSLG_个人受攻击队列_增加);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_个人攻防队列_删除, OnSLG_个人受攻击队列_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_个人攻防队列_更新, OnSLG_个人受攻击队列_更新);

        NetworkFactory.AddSubEventListener(SubEventCode.SLG_帮派攻防队列_增加, OnSLG_帮派受攻击队列_增加);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_帮派攻防队列_删除, OnSLG_帮派受攻击队列_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_帮派攻防队列_更新, OnSLG_帮派受攻击队列_更新);

        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_王城信息, On攻城战_王城信息);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_历届国王, On攻城战_历届国王);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_分配官职_人员列表, On攻城战_分配官职_人员列表);
        NetworkFactory.AddSubEventListener(SubEventCode.攻城战_领取奖励, On攻城战_领取奖励);
    }

    /// <summary>
    /// Reads a nested LandInfo dictionary under key 1 and applies it only to the cell whose X and Y
    /// match. A coordinate outside the region currently in CityList has no cell, so the update is
    /// ignored until that region's full 城外 reply arrives.
    /// </summary>
    private void OnSLG_地块更新(EventData response)
    {
        Debug.LogFormat("收到了地块更新");

        Dictionary<byte, object> landInfoDict;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out landInfoDict);
        var landInfo = new LandInfo();
        NetworkDataContract<LandInfo>.Deserialize(landInfoDict, landInfo);

        var vm = CityList.FirstOrDefault(p => p.Lv.X == landInfo.Lv.X && p.Lv.Y == landInfo.Lv.Y);
        vm?.UpdateLandInfo(landInfo);
    }

    /// <summary>
    /// Mirrors OnEnable exactly, including the two Doozy message listeners, so the view gets no
    /// events while disabled.
    /// </summary>
    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_城内信息, OnSLG_城内信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_城外信息, OnSLG_城外信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_主城迁移成功, OnSLG_主城迁移成功);

        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_出征队列_全量刷新发送, OnSLG_更新出征队列);
        NetworkFactory.RemoveSubEventListener(SubEventCode.更新货币, 货币_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_建筑物_更新, OnSLG_建筑物更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_地块_更新, OnSLG_地块更新);
        Doozy.Engine.Message.RemoveListener<BattleStartMessage>(OnBattleStartMessage);
        Doozy.Engine.Message.RemoveListener<BattleEndMessage>(OnBattleEndMessage);

        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_出征队列_增加, OnSLG_出征队列_增加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_出征队列_删除, OnSLG_出征队列_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_出征队列_更新, OnSLG_出征队列_更新);

        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_个人攻防队列_增加, OnSLG_个人受攻击队列_增加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_个人攻防队列_删除, OnSLG_个人受攻击队列_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_个人攻防队列_更新, OnSLG_个人受攻击队列_更新);

        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_帮派攻防队列_增加, OnSLG_帮派受攻击队列_增加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_帮派攻防队列_删除, OnSLG_帮派受攻击队列_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_帮派攻防队列_更新, OnSLG_帮派受攻击队列_更新);

        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_王城信息, On攻城战_王城信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_历届国王, On攻城战_历届国王);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_分配官职_人员列表, On攻城战_分配官职_人员列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.攻城战_领取奖励, On攻城战_领取奖励);
    }

    /// <summary>
    /// Set only when a battle starts while this view is visible, so the end handler knows whether
    /// to bring the SLG node back.
    /// </summary>
    private bool isShowBeforeBattle;

    /// <summary>
    /// Checks View.IsHidden first: a battle that starts while the screen is hidden neither sets the
    /// flag nor loads the default node of the 攻城战 graph.
    /// </summary>
    private void OnBattleStartMessage(BattleStartMessage message)
    {
        if (!View.IsHidden)
        {
            isShowBeforeBattle = true;
            GraphNodeLoader.LoadNode("攻城战", "default");
        }
    }

    private void OnBattleEndMessage(BattleEndMessage message)
    {
        // Reloads the SLG node only when the start handler saw the view visible. The flag is
        // cleared afterwards either way, so each battle starts from false.
        if (isShowBeforeBattle)
        {
            GraphNodeLoader.LoadNode("攻城战", "SLG");
        }

        isShowBeforeBattle = false;
    }

    /// <summary>
    /// Unlike the land update, the BuildingInfo is read directly from response.Parameters rather
    /// than from a nested key. Only a building already in BuildingList is touched; an id not listed
    /// is ignored until the next 城内 reply rebuilds the list.
    /// </summary>
    private void OnSLG_建筑物更新(EventData response)
    {
        var buildInfo = new BuildingInfo();
        NetworkDataContract<BuildingInfo>.Deserialize(response.Parameters, buildInfo);

        var vm = BuildingList.FirstOrDefault(p => p.Meta.BuildingId == buildInfo.BuildingId);
        if (vm != null)
        {
            UpdateBuilding(vm, buildInfo);
        }
    }

    /// <summary>
    /// Integer copies of the last currency reply. They are static, so they are shared across
    /// instances, readable without one, and zero until the first 更新货币 event.
    /// </summary>
    public static int CrystalValue;
    public static int WoodValue;
    public static int IronValue;
    public static int MineValue;
    public static int GrainValue;
    public static int SoldierValue;


    /// <summary>
    /// Backing field for PageTab; its default is 城内, the enum member with value 0.
    /// </summary>
    private 视图_攻城战_SLG.SLGPageTab _pageTab;

    public string Wood
    {
        get => _wood;
        set => SetProperty(ref _wood, value);
    }

    public string Iron
    {
        get => _iron;
        set => SetProperty(ref _iron, value);
    }

    public string Mine
    {
        get => _mine;
        set => SetProperty(ref _mine, value);
    }

    public string Grain
    {
        get => _grain;
        set => SetProperty(ref _grain, value);
    }

    public string Soldier
    {
        get => _soldier;
        set => SetProperty(ref _soldier, value);
    }

    public string Crystal
    {
        get => _crystal;
        set => SetProperty(ref _crystal, value);
    }


    private string _wood;
    private string _iron;
    private string _mine;
    private string _grain;
    private string _soldier;
    private string _crystal;

    /// <summary>
    /// Writes each currency twice: as a string property for binding and as the matching static int.
    /// Both are overwritten from the same CurrencyEntity on every event.
    /// </summary>
    private void 货币_更新(EventData response)
    {
        var entity = new CurrencyEntity();
        NetworkDataContract<CurrencyEntity>.Deserialize(response.Parameters, entity);

        Wood = entity.Wood.ToString();
        Iron = entity.Iron.ToString();
        Mine = entity.Mine.ToString();
        Grain = entity.Grain.ToString();
        Soldier = entity.Soldier.ToString();
        Crystal = entity.Crystal.ToString();

        WoodValue = entity.Wood;
        IronValue = entity.Iron;
        MineValue = entity.Mine;
        GrainValue = entity.Grain;
        SoldierValue = entity.Soldier;
        CrystalValue = entity.Crystal;
    }

    /// <summary>
    /// Full refresh: keys 1, 2 and 3 carry the outgoing, personal-attacked and faction-attacked
    /// lists. Each entry is a FormationHeaderInfo dictionary, and all three lists are rebuilt in
    /// the same pass.
    /// </summary>
    private void OnSLG_更新出征队列(EventData response)
    {
        IList formationList;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out formationList);

        IList personalAttackedList;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 2, out personalAttackedList);

        IList factionAttackedList;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 3, out factionAttackedList);

        Debug.LogFormat("SLG队列 全量刷新:{0},{1},{2}",
            formationList.Count,
            personalAttackedList.Count,
            factionAttackedList.Count);

        // Clearing first means any entry the server no longer lists disappears without a delete
        // event. Rows made by earlier add events are discarded, and their progress restarts from
        // the server's PastSecond.
        FormationList.Clear();
        PersonalAttackedFormationList.Clear();
        FactionAttackedFormationList.Clear();

        foreach (Dictionary<byte, object> responseParameter in formationList)
        {
            var formationInfo= new FormationHeaderInfo();
            NetworkDataContract<FormationHeaderInfo>.Deserialize(responseParameter, formationInfo);
            AddFormationToList(FormationList, formationInfo);
        }

        foreach (Dictionary<byte, object> responseParameter in personalAttackedList)
        {
            var formationInfo= new FormationHeaderInfo();
            NetworkDataContract<FormationHeaderInfo>.Deserialize(responseParameter, formationInfo);
            AddFormationToList(PersonalAttackedFormationList, formationInfo);
        }

        foreach (Dictionary<byte, object> responseParameter in factionAttackedList)
        {
            var formationInfo= new FormationHeaderInfo();
            NetworkDataContract<FormationHeaderInfo>.Deserialize(responseParameter, formationInfo);
            AddFormationToList(FactionAttackedFormationList, formationInfo);
        }
        
        // The counters are set once, after all three loops, so they reflect the rebuilt lists.
        PersonalAttackedAmount = PersonalAttackedFormationList.Count;
        FactionAttackedAmount = FactionAttackedFormationList.Count;
        
    }


    /// <summary>
    /// Builds one row view model. UpdateProgress runs once before the row is added, which computes
    /// the bar and also advances PastSecond by one. Example: TotalSecond 60 and PastSecond 20 give
    /// ProgressBar 20/60 ≈ 0.33 and RemainTime formatted from 40 seconds, and PastSecond becomes
    /// 21. Each command closure captures this vm, so a click reports the row's own FormationId.
    /// </summary>
    private void AddFormationToList(ObservableList<FormationItemViewModel> vmList, FormationHeaderInfo formationInfo)
    {
        var vm = new FormationItemViewModel(formationInfo.FormationId, formationInfo.TotalSecond,
            formationInfo.PastSecond);
        vm.UpdateProgress();
        // Title joins the action and status enum text with a space; UpdateFormation rebuilds it
        // the same way.
        vm.Title = formationInfo.FormationAction + " " + formationInfo.FormationStatus;
        vm.FormationStatus = formationInfo.FormationStatus;
        vm.FormationAction = formationInfo.FormationAction;
        vm.ResourceType = formationInfo.ResourceType;

        vm.ClickCommand = new DelegateCommand(() => OnClickFormation(vm));
        vm.SpeedCommand = new DelegateCommand(() => OnFormationSpeedCommand(vm));
        vm.BackCommand = new DelegateCommand(() => OnFormationBackCommand(vm));
        vmList.Add(vm);
    }

    /// <summary>
    /// 队列更新
    /// </summary>
    private void UpdateFormation(ObservableList<FormationItemViewModel> vmList, FormationHeaderInfo formationInfo)
    {
        // Updates an existing row only; an id not in vmList is ignored rather than added, so an
        // update arriving before its add event changes nothing. The timing fields are replaced
        // before UpdateProgress recomputes the bar. Afterwards the detail view is told the id and
        // the speed-up view gets the full info.
        var vm = vmList.FirstOrDefault(p => p.FormationId == formationInfo.FormationId);
        if (vm == null)
            return;
        GameLog.Info("出征队列更新 {0},{1}", formationInfo.FormationId, formationInfo.FormationStatus);

        vm.TotalSecond = formationInfo.TotalSecond;
        vm.PastSecond = formationInfo.PastSecond;
        vm.FormationStatus = formationInfo.FormationStatus;
        // UpdateProgress also adds one to PastSecond, so the server's value is advanced by a
        // second as soon as it is applied.
        vm.UpdateProgress();
        vm.Title = formationInfo.FormationAction + " " + formationInfo.FormationStatus;
        BaseViewModel<视图_SLG_队列详情>.Instance.OnFormationUpdated(formationInfo.FormationId);
        BaseViewModel<视图_SLG_队列加速>.Instance.OnFormationUpdated(formationInfo);
    }

    /// <summary>
    /// Ignores an id already in FormationList, so a repeated add does not create a second row.
    /// </summary>
    private void OnSLG_出征队列_增加(EventData response)
    {
        var formationInfo = new FormationHeaderInfo();
        NetworkDataContract<FormationHeaderInfo>.Deserialize(response.Parameters, formationInfo);

        Debug.LogFormat("增加出征队列:" + formationInfo.FormationId);
        var item = FormationList.FirstOrDefault(p => p.FormationId == formationInfo.FormationId);
        if (item != null)
            return;
        AddFormationToList(FormationList, formationInfo);
    }

    private void OnSLG_出征队列_更新(EventData response)
    {
        var formationInfo = new FormationHeaderInfo();
        NetworkDataContract<FormationHeaderInfo>.Deserialize(response.Parameters, formationInfo);
        UpdateFormation(FormationList, formationInfo);
    }

    /// <summary>
    /// Reads the ObjectId under key 1; an id not present leaves the list unchanged.
    /// </summary>
    private void OnSLG_出征队列_删除(EventData response)
    {
        ObjectId formationId;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out formationId);

        var item = FormationList.FirstOrDefault(p => p.FormationId == formationId);
        if (item != null)
        {
            FormationList.Remove(item);
        }
    }

    /// <summary>
    /// Faction-attack events carry the FormationHeaderInfo as a nested dictionary under key 1. The
    /// personal-attack events deserialize response.Parameters directly; the two sets of handlers
    /// differ in this layout.
    /// </summary>
    private void OnSLG_帮派受攻击队列_更新(EventData response)
    {
        Dictionary<byte, object> dict;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out dict);

        var vv = new FormationHeaderInfo();
        NetworkDataContract<FormationHeaderInfo>.Deserialize(dict, vv);
        UpdateFormation(FactionAttackedFormationList, vv);
        FactionAttackedAmount = FactionAttackedFormationList.Count;
    }

    /// <summary>
    /// Removes by the ObjectId under key 1 and recounts, so the counter is reassigned even when
    /// nothing was removed.
    /// </summary>
    private void OnSLG_帮派受攻击队列_删除(EventData response)
    {
        ObjectId formationId;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out formationId);

        var item = FactionAttackedFormationList.FirstOrDefault(p => p.FormationId == formationId);
        if (item != null)
        {
            FactionAttackedFormationList.Remove(item);
        }

        FactionAttackedAmount = FactionAttackedFormationList.Count;
    }

    /// <summary>
    /// Nested dictionary under key 1, as in the faction update. A duplicate id returns before the
    /// counter is touched.
    /// </summary>
    private void OnSLG_帮派受攻击队列_增加(EventData response)
    {
        Dictionary<byte, object> dict;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out dict);

        var formationInfo =new FormationHeaderInfo();
        NetworkDataContract<FormationHeaderInfo>.Deserialize(dict, formationInfo);
        var item = FactionAttackedFormationList.FirstOrDefault(p => p.FormationId == formationInfo.FormationId);
        if (item != null)
            return;
        AddFormationToList(FactionAttackedFormationList, formationInfo);
        FactionAttackedAmount = FactionAttackedFormationList.Count;
    }


    /// <summary>
    /// Personal updates read the FormationHeaderInfo straight from response.Parameters, not from a
    /// nested key.
    /// </summary>
    private void OnSLG_个人受攻击队列_更新(EventData response)
    {
        var formationInfo = new FormationHeaderInfo();
        NetworkDataContract<FormationHeaderInfo>.Deserialize(response.Parameters, formationInfo);
        UpdateFormation(PersonalAttackedFormationList, formationInfo);
        PersonalAttackedAmount = PersonalAttackedFormationList.Count;
    }

    /// <summary>
    /// Same removal pattern as the faction list, keyed by the ObjectId under key 1.
    /// </summary>
    private void OnSLG_个人受攻击队列_删除(EventData response)
    {
        ObjectId formationId;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out formationId);

        var item = PersonalAttackedFormationList.FirstOrDefault(p => p.FormationId == formationId);
        if (item != null)
        {
            PersonalAttackedFormationList.Remove(item);
        }

        PersonalAttackedAmount = PersonalAttackedFormationList.Count;
    }

    /// <summary>
    /// Flat FormationHeaderInfo like the personal update. It is deduplicated by FormationId before
    /// adding and recounting.
    /// </summary>
    private void OnSLG_个人受攻击队列_增加(EventData response)
    {
        var formationInfo = new FormationHeaderInfo();
        NetworkDataContract<FormationHeaderInfo>.Deserialize(response.Parameters, formationInfo);

        Debug.LogFormat("增加出征队列:" + formationInfo.FormationId);
        var item = PersonalAttackedFormationList.FirstOrDefault(p => p.FormationId == formationInfo.FormationId);
        if (item != null)
            return;
        AddFormationToList(PersonalAttackedFormationList, formationInfo);
        PersonalAttackedAmount = PersonalAttackedFormationList.Count;
    }

    /// <summary>
    /// Sends only the row's FormationId with 联盟建筑物加速; no local state changes here.
    /// </summary>
    private void OnFormationSpeedCommand(FormationItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.联盟建筑物加速,
            vm.FormationId);
    }

    /// <summary>
    /// Sends the formation id plus FormationStatusType.金币 cast to a byte as the second parameter of
    /// 联盟出征撤退.
    /// </summary>
    private void OnFormationBackCommand(FormationItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.联盟出征撤退, vm.FormationId,
            (byte)FormationStatusType.金币);
    }

    /// <summary>
    /// Logs the click, then asks the server for the position of this formation by its id.
    /// </summary>
    private void OnClickFormation(FormationItemViewModel vm)
    {
        var s = "你点击了出征队列:" + vm.FormationId;
        
        Debug.LogFormat(s);
        
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_出征队列_位置, vm.FormationId);
    }

    /// <summary>
    /// Stores the new main-base coordinate under key 1. Nothing is redrawn here, but the next
    /// switch to the 城外 tab uses masterLv.Region.
    /// </summary>
    private void OnSLG_主城迁移成功(EventData response)
    {
        LandVector lv;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out lv);
        masterLv = lv;
    }

    /// <summary>
    /// Key 1 is the region and key 2 the list of LandInfo dictionaries for it. The region is
    /// applied with sendRequest false because this handler is itself the reply to the request that
    /// 更新区域 sends, and sending again would repeat that request.
    /// </summary>
    private void OnSLG_城外信息(EventData response)
    {
        LandRegion landRegion;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out landRegion);

        IList list;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 2, out list);


        // The cells must carry the region's coordinates before the matching below. Every cell is
        // then reset, so any cell the reply omits shows as empty.
        更新区域(landRegion, false);

        foreach (var p in CityList)
        {
            p.Reset();
        }

        foreach (Dictionary<byte, object> objectValueDict in list)
        {
            var entity = new LandInfo();
            NetworkDataContract<LandInfo>.Deserialize(objectValueDict, entity);
            var vmLand = CityList.FirstOrDefault(p => p.Lv.X == entity.Lv.X && p.Lv.Y == entity.Lv.Y);
            vmLand?.UpdateLandInfo(entity);
        }
    }

    /// <summary>
    /// Key 1 is the main-base coordinate and key 2 the building list. The list is rebuilt from
    /// scratch, and buildings with no metadata row for their id and level are skipped by
    /// AddBuilding.
    /// </summary>
    private void OnSLG_城内信息(EventData response)
    {
        LandVector lv;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out lv);

        IList list;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 2, out list);

        masterLv = lv;

        // 清空存在的建筑物
        BuildingList.Clear();

        foreach (Dictionary<byte, object> objectValueDict in list)
        {
            var entity = new BuildingInfo();
            NetworkDataContract<BuildingInfo>.Deserialize(objectValueDict, entity);
            AddBuilding(entity);
        }

        // Sorting once after all buildings are added orders the list by Meta.OrderId, whatever
        // order the server sent.
        BuildingList.Sort(delegate(BuildingItemViewModel x, BuildingItemViewModel y) { return x.Meta.OrderId.CompareTo(y.Meta.OrderId); });
    }
    
    /// <summary>
    /// Static switch read by the four swipe methods. It is shared by all instances and set back to
    /// true in OnShowStart each time the view shows.
    /// </summary>
    public static bool EnableDrag = true;

    /// <summary>
    /// Acts only on the 城外 tab with dragging enabled. Up lowers RegionY by one: from RegionY 1 the
    /// byte result is 0, which 更新区域 clamps back to 1, so the region stays put but the 城外 request is
    /// still sent.
    /// </summary>
    public void 向上滑动()
    {
        if(PageTab!=SLGPageTab.城外)
            return;

        if (!EnableDrag)
            return;
        
        var newLandRegion = new LandRegion(CurrentLandRegion.RegionX, (byte)(CurrentLandRegion.RegionY-1));
        更新区域(newLandRegion);
    }

    /// <summary>
    /// Raises RegionY by one. At LandVector.RegionANumber the clamp in 更新区域 keeps the region where
    /// it is.
    /// </summary>
    public void 向下滑动()
    {
        if(PageTab!=SLGPageTab.城外)
            return;

        if (!EnableDrag)
            return;

        var newLandRegion = new LandRegion(CurrentLandRegion.RegionX, (byte)(CurrentLandRegion.RegionY+1));
        更新区域(newLandRegion);
    }

    /// <summary>
    /// A left swipe raises RegionX by one, bounded above by LandVector.RegionBNumber in 更新区域.
    /// </summary>
    public void 向左滑动()
    {
        if(PageTab!=SLGPageTab.城外)
            return;

        if (!EnableDrag)
            return;

        var newLandRegion = new LandRegion((byte)(CurrentLandRegion.RegionX+1), CurrentLandRegion.RegionY);
        更新区域(newLandRegion);
    }

    /// <summary>
    /// A right swipe lowers RegionX by one; from 1 the byte result 0 is clamped back to 1.
    /// </summary>
    public void 向右滑动()
    {
        if(PageTab!=SLGPageTab.城外)
            return;

        if (!EnableDrag)
            return;

        var newLandRegion = new LandRegion((byte)(CurrentLandRegion.RegionX-1), CurrentLandRegion.RegionY);
        更新区域(newLandRegion);
    }

    /// <summary>
    /// Replays the current tab through ClickPageTab, so that tab's data is requested again after
    /// the reward reply.
    /// </summary>
    private void On攻城战_领取奖励(EventData response)
    {
        ClickPageTab(PageTab.ToString());
    }

    /// <summary>
    /// Opens the ranking view on the 帮战积分榜 type.
    /// </summary>
    public void 查看排名()
    {
        视图_排行榜.Show(视图_排行榜.RankTypeCode.帮战积分榜);
    }

    /// <summary>
    /// Fixed pool of twenty cells filled once in OnStart. 更新区域 only rewrites each cell's Lv and
    /// never adds or removes cells, so LandVector.RowInRegion × LandVector.ColumnInRegion must not
    /// exceed the pool size.
    /// </summary>
    public ObservableList<LandItemViewModel> CityList { get; } = new ObservableList<LandItemViewModel>();

    public ObservableList<BuildingItemViewModel> BuildingList { get; } = new ObservableList<BuildingItemViewModel>();

    /// <summary>
    /// The formation lists are get-only; handlers clear and refill the same instances instead of
    /// replacing them.
    /// </summary>
    public ObservableList<FormationItemViewModel> FormationList { get; } = new ObservableList<FormationItemViewModel>();

    public ObservableList<FormationItemViewModel> PersonalAttackedFormationList { get; } =
        new ObservableList<FormationItemViewModel>();

    public ObservableList<FormationItemViewModel> FactionAttackedFormationList { get; } =
        new ObservableList<FormationItemViewModel>();

    /// <summary>
    /// Starts at region (1,1), the lower bound of both axes after clamping.
    /// </summary>
    private LandRegion _currentLandRegion = new LandRegion(1, 1);

    public LandRegion CurrentLandRegion
    {
        get => _currentLandRegion;
        set => SetProperty(ref _currentLandRegion, value);
    }

    /// <summary>
    /// Clamps X to 1..LandVector.RegionBNumber and Y to 1..LandVector.RegionANumber and stores the
    /// result. It then writes the coordinates of every cell of that region into CityList in order.
    /// Rows run from the highest index down and columns from the lowest up. Example with R rows and
    /// C columns per region: region (2,1) covers rows 0..R-1 and columns C..2C-1, and CityList[0]
    /// gets (C, R-1).
    /// </summary>
    private void 更新区域(LandRegion landRegion, bool sendRequest=true)
    {
        if (landRegion.RegionX < 1)
        {
            landRegion.RegionX = 1;
        }
        else if (landRegion.RegionX > LandVector.RegionBNumber)
        {
            landRegion.RegionX = LandVector.RegionBNumber;
        }
        else
        {
            landRegion.RegionX = landRegion.RegionX;
        }

        if (landRegion.RegionY < 1)
        {
            landRegion.RegionY = 1;
        }
        else if (landRegion.RegionY > LandVector.RegionANumber)
        {
            landRegion.RegionY = LandVector.RegionANumber;
        }
        else
        {
            landRegion.RegionY = landRegion.RegionY;
        }

        CurrentLandRegion = landRegion;
        
        var startRowIndex = (landRegion.RegionY - 1) * LandVector.RowInRegion;
        var endRowIndex = landRegion.RegionY * LandVector.RowInRegion - 1;
        var startColumnIndex = (landRegion.RegionX - 1) * LandVector.ColumnInRegion;
        var endColumnIndex = landRegion.RegionX * LandVector.ColumnInRegion - 1;
        int n = 0;

        for (int i = endRowIndex; i >= startRowIndex; i--)
        {
            for (int j = startColumnIndex; j <= endColumnIndex; j++)
            {
                // LandVector takes the column first and the row second. The indices are cast to
                // short, so they must lie within short range.
                CityList[n].Lv = new LandVector((short)j, (short)i);
                n++;
            }
        }

        // Callers that are handling a region reply pass false, so they relabel the cells without
        // asking the server again.
        if (sendRequest)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.SLG_城外信息, CurrentLandRegion);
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
    /// Parses the tab name against SLGFormationPageTab, and any unparsable name selects 个人.
    /// Enum.TryParse also accepts numeric strings, so "2" selects 帮派. Only the property changes; no
    /// request is sent.
    /// </summary>
    public void ClickFormationPageTab(string tabName)
    {
        if (Enum.TryParse(tabName, out SLGFormationPageTab result))
        {
            FormationPageTab = result;
        }
        else
        {
            FormationPageTab = SLGFormationPageTab.个人;
        }
    }

    /// <summary>
    /// Tab names arrive as strings, so renaming an enum member changes which string callers must
    /// pass, and an unknown name falls back to 城内. Each tab then requests its own data. 城外 instead
    /// rebuilds the grid locally around masterLv.Region, and 更新区域 sends the region request itself.
    /// Example: "5" parses as 分配官职_帮派成员列表 and sends the member-list request with byte 0.
    /// </summary>
    public void ClickPageTab(string tabName)
    {
        if (Enum.TryParse(tabName, out SLGPageTab result))
        {
            PageTab = result;
        }
        else
        {
            PageTab = SLGPageTab.城内;
        }

        if (PageTab == SLGPageTab.城内)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.SLG_城内信息);
        }
        else if (PageTab == SLGPageTab.城外)
        {
            更新区域(masterLv.Region);
        }
        else if (PageTab == SLGPageTab.战报)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.战报列表, (byte)1);
        }
        else if (PageTab == SLGPageTab.王城)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_王城信息);
        }
        else if (PageTab == SLGPageTab.分配官职_帮派成员列表)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_分配官职_人员列表, (byte)0);
        }
        else if (PageTab == SLGPageTab.分配官职_全服前50)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_分配官职_人员列表, (byte)1);
        }
        else if (PageTab == SLGPageTab.历届国王)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_历届国王);
        }
    }

    /// <summary>
    /// 城内or城外
    /// </summary>
    public SLGPageTab PageTab
    {
        get => _pageTab;
        set => SetProperty(ref _pageTab, value);
    }

    private SLGFormationPageTab _formationPageTab;

    public SLGFormationPageTab FormationPageTab
    {
        get => _formationPageTab;
        set => SetProperty(ref _formationPageTab, value);
    }

    /// <summary>
    /// Requests 城内 data, starts the one-second CountDown coroutine and creates the twenty land
    /// cells that 更新区域 indexes; those cells must exist before the 城外 tab is used. vm is declared
    /// inside the loop, so each command closure captures its own cell.
    /// </summary>
    protected override void OnStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_城内信息);

        StartCoroutine(CountDown());

        for (int i = 0; i < 20; i++)
        {
            var vm = new LandItemViewModel();
            vm.ClickCommand = new DelegateCommand(() => OnClickLandItem(vm));
            CityList.Add(vm);
        }
    }

    private CoroutineHandle _coroutineHandle;

    /// <summary>
    /// CountDown loops forever, so stopping the object's coroutines here is what ends it.
    /// </summary>
    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Set by the 城内 reply and by a main-city move; read by ClickPageTab when switching to 城外.
    /// </summary>
    private LandVector masterLv; //主基地

    /// <summary>
    /// Sends the cell's coordinate as it is at click time, so a cell relabelled by a swipe reports
    /// its new position.
    /// </summary>
    void OnClickLandItem(LandItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_城外点击土地, vm.Lv);
    }

    /// <summary>
    /// Advances local timers once per second between server updates. Every formation row moves one
    /// second forward, because UpdateProgress increments PastSecond, and every building ticks its
    /// countdown. Buildings are iterated over a ToArray copy, so a change to BuildingList during a
    /// Tick cannot break the enumeration.
    /// </summary>
    private IEnumerator CountDown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            foreach (var p in FormationList)
            {
                p.UpdateProgress();
            }

            foreach (var p in PersonalAttackedFormationList)
            {
                p.UpdateProgress();
            }

            foreach (var p in FactionAttackedFormationList)
            {
                p.UpdateProgress();
            }

            foreach (var p in BuildingList.ToArray())
            {
                p.Tick();
            }
        }
    }

    /// <summary>
    /// Requests 城内 data again each time the view starts showing. It also re-enables dragging, so
    /// swipes work on show even if EnableDrag was switched off while the view was hidden.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_城内信息);
        EnableDrag = true;
    }


    #region 建筑

    /// <summary>
    /// Finds the metadata row that matches both BuildingId and Level; with none, the building is
    /// skipped entirely. The command is attached before the vm is added, and UpdateBuilding then
    /// copies the status and timer and runs one Tick.
    /// </summary>
    private void AddBuilding(BuildingInfo buildingInfo)
    {
        var meta = MetaTable<SLGBuildingObject>.ItemList.FirstOrDefault(p =>
            p.BuildingId == buildingInfo.BuildingId && p.Level == buildingInfo.Level);
        if (meta == null)
            return;

        var vm = new BuildingItemViewModel(meta);
        vm.ClickCommand = new DelegateCommand(() => OnClickBuilding(vm));

        BuildingList.Add(vm);
        UpdateBuilding(vm, buildingInfo);
    }

    /// <summary>
    /// RemainSecond is taken from UpgradeTotalSecond and Tick runs at once, so the shown time
    /// starts one second lower: 90 becomes 89. NextLevel is Level + 1 as a byte, so level 255 wraps
    /// to 0.
    /// </summary>
    private void UpdateBuilding(BuildingItemViewModel vm, BuildingInfo buildingInfo)
    {
        vm.WorkingStatus = buildingInfo.WorkingStatus;
        vm.RemainSecond = buildingInfo.UpgradeTotalSecond;
        vm.Level = buildingInfo.Level;
        vm.NextLevel = (byte)(vm.Level + 1);
        vm.Tick();
    }

    /// <summary>
    /// Asks the server for the building's position by Meta.BuildingId.
    /// </summary>
    private void OnClickBuilding(BuildingItemViewModel vm)
    {
        Debug.LogFormat("你点击了{0}", vm.Name);
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_建筑物_位置, vm.Meta.BuildingId);
    }

    #endregion


    #region 内部类型声明

    /// <summary>
    /// Explicit byte values. ClickPageTab parses these names, or their numbers, from strings, so
    /// renaming or renumbering a member changes which input selects it.
    /// </summary>
    public enum SLGPageTab : byte
    {
        城内 = 0,
        城外 = 1,
        
        战报 = 2,
        
        王城 = 3,
        
        历届国王 = 4,   
        
        分配官职_帮派成员列表 =5,
        
        分配官职_全服前50 = 6,
    }

    /// <summary>
    /// Implicit values 0, 1 and 2 in declaration order, which ClickFormationPageTab also accepts as
    /// numeric strings.
    /// </summary>
    public enum SLGFormationPageTab : byte
    {
        出征,
        个人,
        帮派
    }


    #endregion

    #region LandVectorViewModel

    /// <summary>
    /// Sets its own click command in the constructor. The command sends SLG_出征界面 with _lv read at
    /// click time, not at construction.
    /// </summary>
    public class LandVectorViewModel : BindableObject
    {
        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public int Level
        {
            get => _level;
            set => SetProperty(ref _level, value);
        }

        public string FactionShortName
        {
            get => _factionShortName;
            set => SetProperty(ref _factionShortName, value);
        }

        public LandVector Lv
        {
            get => _lv;
            set => SetProperty(ref _lv, value);
        }

        public bool IsFriend
        {
            get => _isFriend;
            set => SetProperty(ref _isFriend, value);
        }

        public LandVectorViewModel()
        {
            ClickCommand = new DelegateCommand(OnClick);
        }

        void OnClick()
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.SLG_出征界面, _lv);
        }

        private ICommand _clickCommand;
        private string _name;
        private int _level;
        private string _factionShortName;
        private LandVector _lv;
        private bool _isFriend;
    }

    #endregion

    #region OfficialPositionViewModel

    /// <summary>
    /// Holds one office: the raw entity and metadata as public fields plus bindable display text.
    /// KingVm and SelectedPosition reuse a single instance across calls, so which fields Setup
    /// writes decides what stays on screen.
    /// </summary>
    public class OfficialPositionViewModel : BindableObject
    {
        public PlayerOfficialPositionItemEntity Entity;
        public OfficialPositionObject Meta;

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }

        public string ModelName
        {
            get => _modelName;
            set => SetProperty(ref _modelName, value);
        }

        public string PlayerName
        {
            get => _playerName;
            set => SetProperty(ref _playerName, value);
        }

        public string PositionName
        {
            get => _positionName;
            set => SetProperty(ref _positionName, value);
        }

        public string PositionDesc
        {
            get => _positionDesc;
            set => SetProperty(ref _positionDesc, value);
        }

        public int BattleId
        {
            get => _battleId;
            set => SetProperty(ref _battleId, value);
        }

        public int Level
        {
            get => _level;
            set => SetProperty(ref _level, value);
        }

        public long Power
        {
            get => _power;
            set => SetProperty(ref _power, value);
        }

        public string FactionName
        {
            get => _factionName;
            set => SetProperty(ref _factionName, value);
        }

        public bool IsAssigned
        {
            get => _isAssigned;
            set => SetProperty(ref _isAssigned, value);
        }

        public ICommand AssignCommand
        {
            get => _assignCommand;
            set => SetProperty(ref _assignCommand, value);
        }


        private string _sprite;
        private string _modelName;
        private string _playerName;
        private string _positionName;
        private string _positionDesc;
        private int _battleId;
        private int _level;
        private long _power;
        private string _factionName;
        private bool _isAssigned;
        private ICommand _assignCommand;

        /// <summary>
        /// IsAssigned is true when entity.PlayerId is not ObjectId.Empty. Position name and
        /// description are always written. Player fields are written only for an assigned office
        /// whose model id exists in MetaTable&lt;ModelObject&gt;; otherwise they keep their
        /// previous values. A missing model logs an error and returns after Entity, Meta and the
        /// position text are already set.
        /// </summary>
        public void Setup(PlayerOfficialPositionItemEntity entity, OfficialPositionObject meta)
        {
            Entity = entity;
            IsAssigned = entity.PlayerId != ObjectId.Empty;

            Meta = meta;
            PositionName = Meta.Name;
            PositionDesc = meta.Desc;

            if (IsAssigned)
            {
                var obj = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == entity.ModelId);
                if (obj == null)
                {
                    Debug.LogErrorFormat("模型不存在:" + entity.ModelId);
                    return;
                }

                Sprite = obj.IconPrefab;
                ModelName = obj.Name;
                PlayerName = entity.PlayerName;
                FactionName = entity.FactionName;
                Level = entity.Level;
                BattleId = entity.BattleId;
                Power = entity.Power;
            }
        }
    }

    #endregion

    #region PlayerBaseViewModel

    /// <summary>
    /// One selectable row of the assignment list. PlayerId is a plain field read by 确认分配官职, and
    /// Selected is driven by OnClickPlayer.
    /// </summary>
    public class PlayerBaseViewModel : BindableObject
    {
        public ObjectId PlayerId;

        public string FactionName
        {
            get => _factionName;
            set => SetProperty(ref _factionName, value);
        }

        public string PlayerName
        {
            get => _playerName;
            set => SetProperty(ref _playerName, value);
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        private string _factionName;
        private string _playerName;
        private string _sprite;
        private ICommand _clickCommand;
        private bool _selected;
    }
    #endregion

    #region FormationItemViewModel
    /// <summary>
    /// 出征队列
    /// </summary>
    public class FormationItemViewModel : BindableObject
    {
        /// <summary>
        /// Checks completion first, so PastSecond &gt;= TotalSecond counts as arrived even when
        /// both are 0. Otherwise a non-positive total or a negative past logs an error and shows a
        /// zero bar; else the bar is PastSecond/TotalSecond and the text formats the seconds left.
        /// Example: 30 of 120 gives 0.25 with 90 seconds left. PastSecond is incremented on every
        /// call, arrived or not.
        /// </summary>
        public void UpdateProgress()
        {
            if (PastSecond >= TotalSecond)
            {
                ProgressBar = 1;
                RemainTime = "已抵达";
            }
            else
            {
                if (TotalSecond <= 0 || PastSecond < 0)
                {
                    Debug.LogErrorFormat("------- error,{0},{1}", TotalSecond, PastSecond);
                    ProgressBar = 0;
                    RemainTime = "计算中";
                }
                else
                {
                    ProgressBar = PastSecond / (float)TotalSecond;
                    RemainTime = GameUtils.SecondFormat(TotalSecond - PastSecond);
                }
            }

            PastSecond++;
        }

        /// <summary>
        /// Plain field used as the key by every add, update and delete lookup, and sent with every
        /// row command.
        /// </summary>
        public ObjectId FormationId;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public ICommand SpeedCommand
        {
            get => _speedCommand;
            set => SetProperty(ref _speedCommand, value);
        }

        public ICommand BackCommand
        {
            get => _backCommand;
            set => SetProperty(ref _backCommand, value);
        }

        /// <summary>
        /// Sets only the id and timers; the display fields stay at their defaults until the caller
        /// and UpdateProgress fill them.
        /// </summary>
        public FormationItemViewModel(ObjectId formationId, int totalSecond, int pastSecond)
        {
            FormationId = formationId;
            TotalSecond = totalSecond;
            PastSecond = pastSecond;
        }

        private ICommand _clickCommand;
        private ICommand _speedCommand;
        private ICommand _backCommand;

        public FormationStatus FormationStatus
        {
            get => _formationStatus;
            set => SetProperty(ref _formationStatus, value);
        }

        public FormationAction FormationAction
        {
            get => _formationAction;
            set => SetProperty(ref _formationAction, value);
        }

        public SLGResourceType ResourceType
        {
            get => _resourceType;
            set => SetProperty(ref _resourceType, value);
        }

        public string OptionName
        {
            get => _optionName;
            set => SetProperty(ref _optionName, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string RemainTime
        {
            get => _remainTime;
            set => SetProperty(ref _remainTime, value);
        }

        public float ProgressBar
        {
            get => _progressBar;
            set => SetProperty(ref _progressBar, value);
        }

        /// <summary>
        /// Plain fields, not bindable: changes reach the UI only through the ProgressBar and
        /// RemainTime that UpdateProgress writes.
        /// </summary>
        public int TotalSecond;
        public int PastSecond;

        private FormationStatus _formationStatus;
        private FormationAction _formationAction;
        private SLGResourceType _resourceType;
        private string _optionName;
        private string _title;
        private string _remainTime;
        private float _progressBar;
    }

    #endregion

    #region BuildingItemViewModel
    /// <summary>
    /// Name and Sprite read straight from Meta, which the constructor sets, so Meta must be
    /// non-null for either to be read.
    /// </summary>
    public class BuildingItemViewModel : BindableObject
    {
        public SLGBuildingObject Meta;
        /// <summary>
        /// Plain countdown in seconds, set from the server by UpdateBuilding and lowered by Tick.
        /// </summary>
        public int RemainSecond;

        public bool HasWork
        {
            get => _hasWork;
            set => SetProperty(ref _hasWork, value);
        }

        public bool HasAward
        {
            get => _hasAward;
            set => SetProperty(ref _hasAward, value);
        }

        public bool IsFree
        {
            get => _isFree;
            set => SetProperty(ref _isFree, value);
        }

        public string RemainTimeSpan
        {
            get => _remainTimeSpan;
            set => SetProperty(ref _remainTimeSpan, value);
        }


        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public string WorkingContent
        {
            get => _workingContent;
            set => SetProperty(ref _workingContent, value);
        }

        public string Name => Meta.Name;

        public string Sprite => Meta.Sprite;

        public SLGWorkingStatus WorkingStatus
        {
            get => _workingStatus;
            set => SetProperty(ref _workingStatus, value);
        }

        public byte Level
        {
            get => _level;
            set => SetProperty(ref _level, value);
        }

        public byte NextLevel
        {
            get => _nextLevel;
            set => SetProperty(ref _nextLevel, value);
        }

        public BuildingItemViewModel(SLGBuildingObject meta)
        {
            Meta = meta;
        }

        private bool _hasWork;
        private bool _hasAward;
        private bool _isFree;
        private string _remainTimeSpan;

        private ICommand _clickCommand;
        private string _workingContent;
        private SLGWorkingStatus _workingStatus;
        private byte _level;
        private byte _nextLevel;

        /// <summary>
        /// While time remains, counts down one second and reformats RemainTimeSpan. At zero, an
        /// Upgrading or Producting building sends SLG_建筑物 with its id on each call, so the
        /// one-second loop repeats that request until a building update changes RemainSecond or the
        /// status. Other statuses do nothing at zero.
        /// </summary>
        public void Tick()
        {
            if (RemainSecond > 0)
            {
                RemainSecond--;
                RemainTimeSpan = GameUtils.SecondFormat(RemainSecond);
            }
            else
            {
                if (WorkingStatus == SLGWorkingStatus.Upgrading ||
                    WorkingStatus == SLGWorkingStatus.Producting)
                {
                    NetworkFactory.SendOperationEvent(OperationEventCode.SLG_建筑物, Meta.BuildingId);
                }
            }
        }
    }

    #endregion

    #region LandItemViewModel

    /// <summary>
    /// A reusable map cell: Reset blanks it, UpdateLandInfo fills it from a LandInfo, and 更新区域
    /// rewrites Lv each time the region changes.
    /// </summary>
    public class LandItemViewModel : BindableObject
    {
        /// <summary>
        /// The sprite name is the fixed prefix plus the ResourceType enum name, so renaming a
        /// SLGResourceType member changes that string. Ownership compares MasterId with
        /// HeroManager.Id. Own land gets one of two fixed names chosen by whether the type is
        /// Castle; other land gets the server's MasterName. An empty FactionId sets neither flag,
        /// the player's FactionId sets the friend flag and any other sets the enemy flag, so at
        /// most one flag is true.
        /// </summary>
        public void UpdateLandInfo(LandInfo landInfo)
        {
            ResourceType = landInfo.ResourceType;
            Sprite = "攻城战_" + ResourceType.ToString();

            if (landInfo.MasterId == HeroManager.Id)
            {
                IsMaster = true;
                if (landInfo.ResourceType == SLGResourceType.Castle)
                {
                    MasterName = "我的城堡";
                }
                else
                {
                    MasterName = "我的资源";
                }
            }
            else
            {
                IsMaster = false;
                MasterName = landInfo.MasterName;
            }

            BattleStatus = landInfo.BattleStatus;
            FactionShortName = landInfo.FactionShortName;
            Level = landInfo.Level;

            if (landInfo.FactionId == ObjectId.Empty)
            {
                ShowFriendFlag = false;
                ShowEnemyFlag = false;
            }
            else
            {
                if (landInfo.FactionId == HeroManager.FactionId)
                {
                    ShowFriendFlag = true;
                    ShowEnemyFlag = false;
                }
                else
                {
                    ShowFriendFlag = false;
                    ShowEnemyFlag = true;
                }
            }
        }

        /// <summary>
        /// Blank state applied to every cell before a 城外 reply is applied. Fields this does not
        /// touch, such as FactionShortName, Lv and the award text, keep their last values.
        /// </summary>
        public void Reset()
        {
            MasterName = "空地";
            IsMaster = false;
            ResourceType = SLGResourceType.Empty;
            Sprite = "攻城战_" + ResourceType.ToString();
            BattleStatus = SLGLandBattleStatus.Safe;
            ShowFriendFlag = false;
            ShowEnemyFlag = false;
            Level = 1;
        }

        public byte Level
        {
            get => _level;
            set => SetProperty(ref _level, value, false);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, false);
        }


        public string FactionShortName
        {
            get => _factionShortName;
            set => SetProperty(ref _factionShortName, value, false);
        }


        public bool ShowFriendFlag

        {
            get => _showFriendFlag;
            set => SetProperty(ref _showFriendFlag, value, false);
        }

        public bool ShowEnemyFlag
        {
            get => _showEnemyFlag;
            set => SetProperty(ref _showEnemyFlag, value, false);
        }


        public LandVector Lv
        {
            get => _lv;
            set => SetProperty(ref _lv, value, false);
        }


        public SLGLandBattleStatus BattleStatus
        {
            get => _battleStatus;
            set => SetProperty(ref _battleStatus, value, false);
        }

        public SLGResourceType ResourceType
        {
            get => _resourceType;
            set => SetProperty(ref _resourceType, value, false);
        }

        public byte ResourceLevel
        {
            get => _resourceLevel;
            set => SetProperty(ref _resourceLevel, value, false);
        }

        public string AwardContent
        {
            get => _awardContent;
            set => SetProperty(ref _awardContent, value, false);
        }

        public string FactionName
        {
            get => _factionName;
            set => SetProperty(ref _factionName, value, false);
        }

        public string MasterName
        {
            get => _masterName;
            set => SetProperty(ref _masterName, value, false);
        }

        public CityCategoryTypeCode Category
        {
            get => _category;
            set => SetProperty(ref _category, value, false);
        }

        public string CityAward
        {
            get => _cityAward;
            set => SetProperty(ref _cityAward, value, false);
        }

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, false);
        }

        private byte _level;
        private string _name;//存在null
        private string _factionShortName;

        private bool _showFriendFlag;
        private bool _showEnemyFlag;

        private LandVector _lv;
        private SLGLandBattleStatus _battleStatus;


        private SLGResourceType _resourceType;
        private byte _resourceLevel;
        private string _awardContent;
        private string _factionName;
        private string _masterName;
        private CityCategoryTypeCode _category;
        private string _cityAward;

        private string _sprite;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, false);
        }

        public ICommand GetAwardCommand
        {
            get => _getAwardCommand;
            set => SetProperty(ref _getAwardCommand, value, false);
        }

        public bool IsMaster
        {
            get => _isMaster;
            set => SetProperty(ref _isMaster, value, false);
        }
        
        public int StaySecondValue;
        private bool _isMaster;

        public string StaySecond
        {
            get => _staySecond;
            set => SetProperty(ref _staySecond, value, false);
        }

        private ICommand _clickCommand;
        private ICommand _getAwardCommand;

        private string _staySecond;
    }

    #endregion

    #region KingViewModel

    /// <summary>
    /// Filled by the palace reply: 正 positions go to PositiveOfficialPositionList, 副 positions to
    /// NegativeOfficialPositionList, and KingList holds the 历届国王 reply.
    /// </summary>
    public ObservableList<OfficialPositionViewModel> PositiveOfficialPositionList { get; set; } =
        new ObservableList<OfficialPositionViewModel>();

    public ObservableList<OfficialPositionViewModel> NegativeOfficialPositionList { get; set; } =
        new ObservableList<OfficialPositionViewModel>();

    public ObservableList<OfficialPositionViewModel> KingList { get; set; } =
        new ObservableList<OfficialPositionViewModel>();

    public ObservableList<PlayerBaseViewModel> PlayerList { get; set; } = new ObservableList<PlayerBaseViewModel>();

    /// <summary>
    /// True only after a row is clicked in the current player list; a new list reply resets it to
    /// false.
    /// </summary>
    public bool HasTargetPlayer
    {
        get => _hasTargetPlayer;
        set => SetProperty(ref _hasTargetPlayer, value);
    }

    /// <summary>
    /// Key 1 holds the player list; HasTargetPlayer is cleared and PlayerList is rebuilt. A player
    /// whose ModelId has no ModelObject row is logged and left out. The same handler serves both
    /// the byte 0 and the byte 1 requests sent by ClickPageTab.
    /// </summary>
    private void On攻城战_分配官职_人员列表(EventData response)
    {
        IList playList;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out playList);
        Debug.LogFormat("On攻城战_分配官职_人员列表 : " + playList.Count);

        HasTargetPlayer = false;

        PlayerList.Clear();
        foreach (Dictionary<byte, object> item in playList)
        {
            var entity = new PlayerBaseInfo();
            NetworkDataContract<PlayerBaseInfo>.Deserialize(item, entity);

            var obj = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == entity.ModelId);
            if (obj == null)
            {
                Debug.LogErrorFormat("未找到模型:" + entity.ModelId);
                continue;
            }

            var vm = new PlayerBaseViewModel()
            {
                Sprite = obj.IconPrefab,
                FactionName = entity.FactionName,
                PlayerId = entity.PlayerId,
                PlayerName = entity.PlayerName,
            };
            vm.ClickCommand = new DelegateCommand(() => OnClickPlayer(vm));
            PlayerList.Add(vm);
        }
    }

    private PlayerBaseViewModel _selectedPlayer;
    private bool _hasTargetPlayer;

    /// <summary>
    /// Single selection: every row is cleared before the clicked one is marked, then
    /// HasTargetPlayer becomes true.
    /// </summary>
    void OnClickPlayer(PlayerBaseViewModel vm)
    {
        _selectedPlayer = vm;
        foreach (var item in PlayerList)
        {
            item.Selected = false;
        }

        _selectedPlayer.Selected = true;
        HasTargetPlayer = true;
    }

    /// <summary>
    /// Needs a clicked player; with none it returns without sending. The position id comes from
    /// SelectedPosition.Entity, which only OnClickAssign sets through Setup, so the assign flow has
    /// to start from an office row's AssignCommand.
    /// </summary>
    public void 确认分配官职()
    {
        if (_selectedPlayer == null)
        {
            return;
        }

        NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_分配官职_执行, _selectedPlayer.PlayerId,
            SelectedPosition.Entity.PositionId);
    }

    /// <summary>
    /// Sends 攻城战_领取薪水 with no parameters; no local state changes.
    /// </summary>
    public void 领取工资()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_领取薪水);
    }

    /// <summary>
    /// Key 1 holds position entries, each matched to an OfficialPositionObject by PositionId and
    /// skipped with an error if absent. By Type, 王 reconfigures the single KingVm in place, and 正
    /// and 副 create rows with an AssignCommand in their own lists. Any other type is dropped. Only
    /// the two office lists are cleared, so KingVm keeps its last state if no 王 entry arrives.
    /// </summary>
    private void On攻城战_王城信息(EventData response)
    {
        IList positionList;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out positionList);

        PositiveOfficialPositionList.Clear();
        NegativeOfficialPositionList.Clear();

        Debug.LogFormat("On攻城战_王城信息 : " + positionList.Count);
        foreach (Dictionary<byte, object> item in positionList)
        {
            var entity = new PlayerOfficialPositionItemEntity();
            NetworkDataContract<PlayerOfficialPositionItemEntity>.Deserialize(item, entity);

            var meta = MetaTable<OfficialPositionObject>.ItemList.FirstOrDefault(p => p.Id == entity.PositionId);
            if (meta == null)
            {
                Debug.LogErrorFormat("未找到职位信息 : " + entity.PositionId);
                continue;
            }

            if (meta.Type == OfficialPositionType.王)
            {
                KingVm.Setup(entity, meta);
            }
            else if (meta.Type == OfficialPositionType.正)
            {
                var vm = new OfficialPositionViewModel();
                vm.Setup(entity, meta);
                vm.AssignCommand = new DelegateCommand(() => OnClickAssign(vm));
                PositiveOfficialPositionList.Add(vm);
            }
            else if (meta.Type == OfficialPositionType.副)
            {
                var vm = new OfficialPositionViewModel();
                vm.Setup(entity, meta);
                vm.AssignCommand = new DelegateCommand(() => OnClickAssign(vm));
                NegativeOfficialPositionList.Add(vm);
            }
        }
    }

    /// <summary>
    /// Rebuilds KingList from key 1. Entries with an unknown PositionId are skipped without
    /// logging, and the rows get no AssignCommand.
    /// </summary>
    private void On攻城战_历届国王(EventData response)
    {
        IList kingList;
        GameUtils.TryReadDic((Dictionary<byte, object>)response.Parameters, 1, out kingList);

        Debug.LogFormat("--- On攻城战_历届国王 " + kingList.Count);
        KingList.Clear();
        foreach (Dictionary<byte, object> item in kingList)
        {
            var entity = new PlayerOfficialPositionItemEntity();
            NetworkDataContract<PlayerOfficialPositionItemEntity>.Deserialize(item, entity);
            var meta = MetaTable<OfficialPositionObject>.ItemList.FirstOrDefault(p => p.Id == entity.PositionId);
            if (meta == null)
                continue;

            var vm = new OfficialPositionViewModel();
            vm.Setup(entity, meta);

            KingList.Add(vm);
        }
    }

    /// <summary>
    /// Only the current king may assign: KingVm.Entity.PlayerId must equal HeroManager.Id, which
    /// depends on a palace reply having run KingVm.Setup. Otherwise a message is shown and nothing
    /// changes. On success SelectedPosition is reconfigured from the clicked row, and the tab
    /// switches to the faction-member list, which sends its request with byte 0.
    /// </summary>
    private void OnClickAssign(OfficialPositionViewModel vm)
    {
        if (KingVm.Entity.PlayerId != HeroManager.Id)
        {
            视图_冒泡消息.ShowMessage("只有国王才能分配官职");
            return;
        }
        
        SelectedPosition.Setup(vm.Entity, vm.Meta);
        ClickPageTab(SLGPageTab.分配官职_帮派成员列表.ToString());
    }

    /// <summary>
    /// One instance reused across palace replies; its Entity stays null until the first 王 entry is
    /// set up.
    /// </summary>
    public OfficialPositionViewModel KingVm { get; set; } = new OfficialPositionViewModel();


    /// <summary>
    /// Target of OnClickAssign. Setup writes into this same instance rather than replacing it, so
    /// the property keeps referring to one object.
    /// </summary>
    public OfficialPositionViewModel SelectedPosition { get; set; } = new();

    #endregion
}
