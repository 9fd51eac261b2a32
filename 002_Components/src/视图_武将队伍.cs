/*
 * Shows a ten-slot battle team and a list of undeployed generals, and keeps both in step with the
 * server's team-info push. OnShowStart requests the team, and On武将队伍_队伍信息 resets every slot and
 * rebuilds both lists from the reply. Click commands send deploy or withdraw operations. A slot
 * must first be selected with 点击武将位置 before 点击空闲武将 can deploy a candidate into it, so the two
 * handlers share state through each slot's Selected flag. A click can't withdraw the player slot
 * at 后排3.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class 视图_武将队伍: BaseViewModel<视图_武将队伍>
{

    /// <summary>
    /// Backing field for PageTab; it starts at 队伍1, the enum's zero value.
    /// </summary>
    private AnimalTeamPageTab _pageTab;
    private void OnEnable()
    {
        // The listener is registered only while enabled and is removed in OnDisable, so pushes
        // that arrive while the object is disabled are not applied.
        NetworkFactory.AddSubEventListener(SubEventCode.武将队伍_队伍信息, On武将队伍_队伍信息);
    }
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将队伍_队伍信息, On武将队伍_队伍信息);
    }
    protected override void OnStart()
    {
        // Clearing first keeps the slot count at ten if OnStart runs again; the slots are created
        // only here and afterwards are only reset and refilled, never replaced.
        TeamItemList.Clear();
        Assets.Scripts.视图.AnimalItemViewModel fakeItem1 = new(ObjectId.Empty) { TeamPosition = TeamPositionCode.前排1, PositionName = "前排1" };
        Assets.Scripts.视图.AnimalItemViewModel fakeItem2 = new(ObjectId.Empty) { TeamPosition = TeamPositionCode.前排2, PositionName = "前排2" };
        // 前排3 is flagged IsMajor and 后排3 IsPlayerPosition; ResetAnimalItem never touches these
        // flags, so they survive every refresh.
        Assets.Scripts.视图.AnimalItemViewModel fakeItem3 = new(ObjectId.Empty) { TeamPosition = TeamPositionCode.前排3, PositionName = "前排3", IsMajor = true };
        Assets.Scripts.视图.AnimalItemViewModel fakeItem4 = new(ObjectId.Empty) { TeamPosition = TeamPositionCode.前排4, PositionName = "前排4" };
        Assets.Scripts.视图.AnimalItemViewModel fakeItem5 = new(ObjectId.Empty) { TeamPosition = TeamPositionCode.前排5, PositionName = "前排5" };
        Assets.Scripts.视图.AnimalItemViewModel fakeItem6 = new(ObjectId.Empty) { TeamPosition = TeamPositionCode.后排1, PositionName = "后排1" };
        Assets.Scripts.视图.AnimalItemViewModel fakeItem7 = new(ObjectId.Empty) { TeamPosition = TeamPositionCode.后排2, PositionName = "后排2" };
        Assets.Scripts.视图.AnimalItemViewModel fakeItem8 = new(ObjectId.Empty) { TeamPosition = TeamPositionCode.后排3, PositionName = "后排3", IsPlayerPosition = true };
        Assets.Scripts.视图.AnimalItemViewModel fakeItem9 = new(ObjectId.Empty) { TeamPosition = TeamPositionCode.后排4, PositionName = "后排4" };
        Assets.Scripts.视图.AnimalItemViewModel fakeItem0 = new(ObjectId.Empty) { TeamPosition = TeamPositionCode.后排5, PositionName = "后排5" };
        TeamItemList.Add(fakeItem1);
        TeamItemList.Add(fakeItem2);
        TeamItemList.Add(fakeItem3);
        TeamItemList.Add(fakeItem4);
        TeamItemList.Add(fakeItem5);
        TeamItemList.Add(fakeItem6);
        TeamItemList.Add(fakeItem7);
        TeamItemList.Add(fakeItem8);
        TeamItemList.Add(fakeItem9);
        TeamItemList.Add(fakeItem0);

        // Resetting right away gives every slot its empty look and a click command, and fills in
        // the player slot.
        foreach(var item in TeamItemList)
        {
            ResetAnimalItem(item);
        }
    }

    /// <summary>
    /// Returns a slot to its empty state while keeping TeamPosition, PositionName, the two flags,
    /// Selected and ModelName.
    /// </summary>
    private void ResetAnimalItem(Assets.Scripts.视图.AnimalItemViewModel vm)
    {
        vm.Id = ObjectId.Empty;
        vm.AnimalName = "未分配";
        vm.Level = 0;
        vm.Sprite = "";
        vm.IsReady = false;
        // The command is created only once per slot, so later resets keep it and repeated
        // refreshes don't pile up new delegates.
        if (vm.ClickCommand == null)
        {
            vm.ClickCommand = new DelegateCommand(() => 点击武将位置(vm));
        }
        // The player slot is always re-marked ready under its fixed name, so a reset never leaves
        // it empty; if its sources are missing, Level stays 0 and ModelName keeps whatever it held
        // before.
        if (vm.TeamPosition == TeamPositionCode.后排3)
        {
            vm.AnimalName = "主角";
            vm.IsReady = true;

            if (视图_角色.Instance != null)
            {
                vm.Level = 视图_角色.Instance.Level;
            }

            if(HeroManager.CharacterMeta != null)
            {
                vm.ModelName = HeroManager.CharacterMeta.ModelMeta.Name;
            }
        }
    }

    private void 点击武将位置(Assets.Scripts.视图.AnimalItemViewModel vm)
    {

        // This check runs before the selection changes, so clicking the player slot leaves the
        // current selection intact.
        if (vm.TeamPosition == TeamPositionCode.后排3)
        {
            视图_冒泡消息.ShowMessage("主角位置不可替换");
            return;
        }

        // Only one slot is selected at a time; 点击空闲武将 relies on this to find its target with
        // FirstOrDefault.
        foreach (var item in TeamItemList)
        {
            item.Selected = false;
        }

        vm.Selected = true;

        // A ready slot is withdrawn at once: the operation carries the position as a byte, and the
        // slot is cleared locally without waiting for a reply. It stays selected, so a candidate
        // can go there next, but the withdrawn general is not added to ViewModelList here.
        if (vm.IsReady)
        {
            // 下阵当前武将，阵中的武将变未上阵
            byte posCode = (byte)vm.TeamPosition;
            NetworkFactory.SendOperationEvent(OperationEventCode.武将队伍_武将下阵, posCode);
            ResetAnimalItem(vm);
        }


    }

    private void 点击空闲武将(Assets.Scripts.视图.AnimalItemViewModel vm)
    {
        // Uses the slot picked by 点击武将位置; if none was picked, a message is shown and nothing is
        // sent.
        var selectItem = TeamItemList.FirstOrDefault(p => p.Selected == true);
        if(selectItem == null)
        {
            视图_冒泡消息.ShowMessage("请首先在右侧选择武将出战位置");
            return;
        }

        // 上阵武将，阵中的武将被替换。
        ObjectId mId = vm.Id;
        byte posCode = (byte)selectItem.TeamPosition;
        // The candidate's id and the target position are sent but neither list changes here, so
        // the screen shows the move only after the next team-info push rebuilds it.
        NetworkFactory.SendOperationEvent(OperationEventCode.武将队伍_武将上阵, mId, posCode);

    }

    protected override void OnShowStart()
    {
        Debug.LogFormat("OnShowStart");
        // Asks the server for the team; the answer arrives through the listener registered in
        // OnEnable.
        NetworkFactory.SendOperationEvent(OperationEventCode.武将队伍_队伍信息);
    }
    /// <summary>
    /// Rebuilds the whole view from a push. Key 1 is the team id and key 2 is a list of
    /// dictionaries, one per general. Each dictionary is read with keys 1 to 6: id, name, level,
    /// star level, type id and position.
    /// </summary>
    private void On武将队伍_队伍信息(EventData response)
    {
        byte teamId;
        GameUtils.TryReadDic(response.Parameters, 1, out teamId);

        IList animalDicList;
        GameUtils.TryReadDic(response.Parameters, 2, out animalDicList);

       Debug.LogFormat("team id = " + teamId);
       Debug.LogFormat("dic list = " + animalDicList.Count);

        // 更新标题页签
        if (teamId == 1)
        {
            // Team id 1 maps to tab 队伍1 (enum value 0) and 2 maps to 队伍2 (value 1); any other id
            // leaves PageTab unchanged.
            PageTab = AnimalTeamPageTab.队伍1;
        }
        else if (teamId == 2)
        {
            PageTab = AnimalTeamPageTab.队伍2;
        }

        // 清空队伍
        foreach (var item in TeamItemList)
        {
            // Every slot is reset before the refill, so a general missing from the new list
            // vanishes from its slot; Selected survives the reset.
            ResetAnimalItem(item);
        }
        // 清空候选的武将列表
        ViewModelList.Clear();

        // 重新读取推送过来的数据，有两种类型：上阵武将和非上阵武将！
        foreach (Dictionary<byte, object> dict in animalDicList)
        {
            GameUtils.TryReadDic(dict, 1, out ObjectId mId);
            GameUtils.TryReadDic(dict, 2, out string animalName);
            GameUtils.TryReadDic(dict, 3, out int level);
            GameUtils.TryReadDic(dict, 4, out byte starLevel);
            GameUtils.TryReadDic(dict, 5, out short animalTypeId);
            GameUtils.TryReadDic(dict, 6, out TeamPositionCode positionCode);

            // 匹配英雄类型,可能没有，返回null
            var animal = Hope.Common.Meta.MetaTable<Hope.Common.Meta.Model.AnimalObject>.ItemList.FirstOrDefault(p => p.Id == animalTypeId);
            // Position 空闲 marks an undeployed general, which becomes a new candidate whose click
            // deploys it; any other position fills the matching slot. If the meta lookup finds no
            // type, the entry is still shown, only without an icon or model from the meta table.
            if (positionCode == TeamPositionCode.空闲)
            {
                var vm = new Assets.Scripts.视图.AnimalItemViewModel(mId);
                vm.AnimalName = animalName;
                vm.Level = level;
                vm.ClickCommand = new DelegateCommand(() => 点击空闲武将(vm));

                if (animal != null)
                {
                    vm.Sprite = animal.PrefabModel.IconPrefab;
                    vm.ModelName = animal.PrefabModel.Name;
                }

                ViewModelList.Add(vm);
            }
            else
            {
                // An entry whose position matches no slot is dropped; an entry at 后排3 overwrites
                // the 主角 defaults set by the reset.
                var vm = TeamItemList.FirstOrDefault(p => p.TeamPosition == positionCode);
                if (vm != null)
                {
                    vm.Id = mId;
                    vm.AnimalName = animalName;
                    vm.Level = level;
                    vm.IsReady = true;
                    if (animal != null)
                    {
                        vm.Sprite = animal.PrefabModel.IconPrefab;
                        vm.ModelName = animal.PrefabModel.Name;
                    }
                }
            }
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
    /// 0：队伍1 1：队伍2
    /// </summary>
    public AnimalTeamPageTab PageTab
    {
        get => _pageTab;
        set => SetProperty(ref _pageTab, value);
    }

    /// <summary>
    /// Sets the tab from its enum name and tells the server which team to activate, sending 1 for
    /// 队伍1 and 2 for 队伍2. Enum.TryParse also accepts numbers, so "1" selects 队伍2. A name that
    /// doesn't parse falls back to 队伍1, and a number with no named member, such as "5", sends
    /// nothing.
    /// </summary>
    public void ClickPageTab(string tabName)
    {
        if (Enum.TryParse<AnimalTeamPageTab>(tabName, out var tab))
        {
            PageTab = tab;
        }
        else
        {
            PageTab = AnimalTeamPageTab.队伍1;
        }



        if (PageTab == AnimalTeamPageTab.队伍1)
        {
            // 切换到队伍1
            NetworkFactory.SendOperationEvent(OperationEventCode.武将队伍_切换激活状态, (byte)1);
        }
        else if (PageTab == AnimalTeamPageTab.队伍2)
        {
            // 切换到队伍2
            NetworkFactory.SendOperationEvent(OperationEventCode.武将队伍_切换激活状态, (byte)2);
        }
    }

    /// <summary>
    /// 空闲武将候选列表
    /// </summary>
    public ObservableList<Assets.Scripts.视图.AnimalItemViewModel> ViewModelList { get; set; } = new();

    /// <summary>
    /// 出战队伍
    /// </summary>
    public ObservableList<Assets.Scripts.视图.AnimalItemViewModel> TeamItemList { get; set; } = new();

    public enum AnimalTeamPageTab : byte
    {
        队伍1 = 0,
        队伍2,
    }
}
