/*
 * Backs the imperial city battle screen as a data-bound view model. User actions send operation
 * events to the server, and the server's replies arrive as sub-events whose handlers rebuild or
 * patch the observable lists the UI binds to. OnEnable and OnDisable register and remove the same
 * set of handlers, so a handler added to one must also be added to the other. The march lists
 * share one pattern: a full refresh clears and rebuilds, an add inserts or re-applies by Id, an
 * update patches only an existing entry, and a delete removes by Id. A once-per-second coroutine
 * started in OnStart ticks every timed entry and the rally countdown, while the nested row view
 * models hold per-row state and send their own operation events when clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using MongoDB.Bson;
using Peppermint.DataBinding;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using UnityEngine;

/// <summary>
/// The nested MarchItemViewModel writes to this screen through Instance, so its click handler
/// changes whichever object Instance refers to.
/// </summary>
public class 视图_皇城争夺战 : BaseViewModel<视图_皇城争夺战>
{
    /// <summary>
    /// Available generals, refilled from the 可用武将列表 reply. Each row's Selected flag is what 确认发起进攻
    /// collects, and 全选我的武将 overwrites every flag at once.
    /// </summary>
    public ObservableList<AttackMemberViewModel> AnimalList { get;  } = new ObservableList<AttackMemberViewModel>();

    /// <summary>
    /// Generals of one troop, refilled by the 队伍详情 reply and built exactly like AnimalList.
    /// </summary>
    public ObservableList<AttackMemberViewModel> 部队武将列表 { get; } = new ObservableList<AttackMemberViewModel>();

    /// <summary>
    /// Each march list is keyed by the server's ObjectId and kept in sync by its own add, update,
    /// delete and full-refresh handlers below. TimeCountDown ticks every entry in all of them.
    /// </summary>
    public ObservableList<MarchItemViewModel> 行军中列表 { get; } = new ObservableList<MarchItemViewModel>();
    public ObservableList<MarchItemViewModel> 等待中列表 { get; } = new ObservableList<MarchItemViewModel>();
    public ObservableList<MarchItemViewModel> 进攻中列表 { get; } = new ObservableList<MarchItemViewModel>();
    public ObservableList<MarchItemViewModel> 防守中列表 { get; } = new ObservableList<MarchItemViewModel>();
    public ObservableList<MarchItemViewModel> 我的部队 { get; } = new ObservableList<MarchItemViewModel>();
    /// <summary>
    /// Fed by the 集结目的地 and 集结行军队列 event groups, which share this list and match on the same Id,
    /// and also by the 帮派集结 full refresh. 取消集结 empties it.
    /// </summary>
    public ObservableList<MarchItemViewModel> 集结目的地 { get; } = new ObservableList<MarchItemViewModel>();

    /// <summary>
    /// Subscribes while the component is enabled. Every code here has a matching removal in
    /// OnDisable, so events are only applied while enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_可用武将列表, On皇城争夺战_可用武将列表);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_队伍详情, On皇城争夺战_队伍详情);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_防守列表_添加, On皇城争夺战_防守列表_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_防守列表_删除, On皇城争夺战_防守列表_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_防守列表_更新, On皇城争夺战_防守列表_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_防守列表_全量刷新, On皇城争夺战_防守列表_全量刷新);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_进攻_行军中_全量刷新, On皇城争夺战_进攻_行军中_全量刷新);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_进攻_行军中_删除, On皇城争夺战_进攻_行军中_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_进攻_行军中_更新, On皇城争夺战_进攻_行军中_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_进攻_行军中_添加, On皇城争夺战_进攻_行军中_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_进攻_等待中_全量刷新, On皇城争夺战_进攻_等待中_全量刷新);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_进攻_等待中_删除, On皇城争夺战_进攻_等待中_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_进攻_等待中_更新, On皇城争夺战_进攻_等待中_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_进攻_等待中_添加, On皇城争夺战_进攻_等待中_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_进攻_进攻中_全量刷新, On皇城争夺战_进攻_进攻中_全量刷新);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_进攻_进攻中_删除, On皇城争夺战_进攻_进攻中_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_进攻_进攻中_更新, On皇城争夺战_进攻_进攻中_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_进攻_进攻中_添加, On皇城争夺战_进攻_进攻中_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_我的部队_全量刷新, On皇城争夺战_我的部队_全量刷新);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_我的部队_删除, On皇城争夺战_我的部队_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_我的部队_更新, On皇城争夺战_我的部队_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_我的部队_添加, On皇城争夺战_我的部队_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_帮派集结_全量刷新, On皇城争夺战_帮派集结_全量刷新);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_帮派集结_取消集结, On皇城争夺战_帮派集结_取消集结);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_集结目的地_添加, On皇城争夺战_集结目的地_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_集结目的地_删除, On皇城争夺战_集结目的地_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_集结行军队列_添加, On皇城争夺战_集结行军队列_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_集结行军队列_删除, On皇城争夺战_集结行军队列_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_战报列表, On皇城争夺战_战报列表);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_添加战报, On皇城争夺战_添加战报);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_刷新长安, On皇城争夺战_刷新长安);
    }

    /// <summary>
    /// Mirrors OnEnable with the same codes and delegates. A code added to only one of the two
    /// methods leaves the subscriptions out of step.
    /// </summary>
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_可用武将列表, On皇城争夺战_可用武将列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_队伍详情, On皇城争夺战_队伍详情);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_防守列表_添加, On皇城争夺战_防守列表_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_防守列表_删除, On皇城争夺战_防守列表_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_防守列表_更新, On皇城争夺战_防守列表_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_防守列表_全量刷新, On皇城争夺战_防守列表_全量刷新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_进攻_行军中_全量刷新, On皇城争夺战_进攻_行军中_全量刷新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_进攻_行军中_删除, On皇城争夺战_进攻_行军中_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_进攻_行军中_更新, On皇城争夺战_进攻_行军中_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_进攻_行军中_添加, On皇城争夺战_进攻_行军中_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_进攻_等待中_全量刷新, On皇城争夺战_进攻_等待中_全量刷新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_进攻_等待中_删除, On皇城争夺战_进攻_等待中_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_进攻_等待中_更新, On皇城争夺战_进攻_等待中_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_进攻_等待中_添加, On皇城争夺战_进攻_等待中_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_进攻_进攻中_全量刷新, On皇城争夺战_进攻_进攻中_全量刷新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_进攻_进攻中_删除, On皇城争夺战_进攻_进攻中_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_进攻_进攻中_更新, On皇城争夺战_进攻_进攻中_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_进攻_进攻中_添加, On皇城争夺战_进攻_进攻中_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_我的部队_全量刷新, On皇城争夺战_我的部队_全量刷新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_我的部队_删除, On皇城争夺战_我的部队_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_我的部队_更新, On皇城争夺战_我的部队_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_我的部队_添加, On皇城争夺战_我的部队_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_帮派集结_全量刷新, On皇城争夺战_帮派集结_全量刷新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_帮派集结_取消集结, On皇城争夺战_帮派集结_取消集结);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_集结目的地_添加, On皇城争夺战_集结目的地_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_集结目的地_删除, On皇城争夺战_集结目的地_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_集结行军队列_添加, On皇城争夺战_集结行军队列_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_集结行军队列_删除, On皇城争夺战_集结行军队列_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_战报列表, On皇城争夺战_战报列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_添加战报, On皇城争夺战_添加战报);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_刷新长安, On皇城争夺战_刷新长安);
    }

    /// <summary>
    /// Only 全选我的武将 toggles this, and the two picker-open actions reset it. Toggling one row through
    /// its SelectCommand does not change it, so after individual clicks it can differ from the
    /// rows.
    /// </summary>
    private bool _selectedAll;

    public bool SelectedAll
    {
        get => _selectedAll;
        set => SetProperty(ref _selectedAll, value);
    }

    /// <summary>
    /// Red-dot flags for the 我的, 战场 and 战报 tabs. Add handlers set them to true, and ClickPageTab
    /// clears only the flag for the tab it opens.
    /// </summary>
    private bool _我的部队红点 = false;
    public bool 我的部队红点
    {
        get => _我的部队红点;
        set => SetProperty(ref _我的部队红点, value);
    }
    
    private bool _战场红点 = false;
    public bool 战场红点
    {
        get => _战场红点;
        set => SetProperty(ref _战场红点, value);
    }

    private bool _战报红点 = false;
    public bool 战报红点
    {
        get => _战报红点;
        set => SetProperty(ref _战报红点, value);
    }
    
    /// <summary>
    /// Faction ranking rebuilt by 刷新长安 and sorted once there by Second, descending. Later ticks
    /// change Second without re-sorting.
    /// </summary>
    public ObservableList<RankItemViewModel> 帮派排行 { get; }  = new ObservableList<RankItemViewModel>();

    /// <summary>
    /// Set by 刷新长安. ShowFactionName is derived from it there and is not kept in sync by this
    /// setter.
    /// </summary>
    private string _factionName;

    public string FactionName
    {
        get => _factionName;
        set => SetProperty(ref _factionName, value);
    }

    private bool _showFactionName;

    public bool ShowFactionName
    {
        get => _showFactionName;
        set => SetProperty(ref _showFactionName, value);
    }

    /// <summary>
    /// Set true by the 帮派集结 full refresh and false by 取消集结; nothing else in this class changes it.
    /// </summary>
    private bool _集结已创建;

    public bool 集结已创建
    {
        get => _集结已创建;
        set => SetProperty(ref _集结已创建, value);
    }

    private string _集结发起人;

    public string 集结发起人
    {
        get => _集结发起人;
        set => SetProperty(ref _集结发起人, value);
    }
    
    /// <summary>
    /// Display text rewritten each second by 更新集结时间 from 集结剩余时间 and 集结状态.
    /// </summary>
    private string _集结剩余时间描述;
    public string 集结剩余时间描述
    {
        get => _集结剩余时间描述;
        set => SetProperty(ref _集结剩余时间描述, value);
    }

    /// <summary>
    /// Seconds left, loaded from the rally contract's Second on full refresh. 更新集结时间 decrements it
    /// once per tick while it is positive, so it stops at 0.
    /// </summary>
    private int _集结剩余时间;
    public int 集结剩余时间
    {
        get => _集结剩余时间;
        set => SetProperty(ref _集结剩余时间, value);
    }

    /// <summary>
    /// Only 集结中 and 准备中 keep a formatted countdown; any other status makes 更新集结时间 show 已抵达.
    /// </summary>
    private KingBattleStatus _集结状态;

    public KingBattleStatus 集结状态
    {
        get => _集结状态;
        set => SetProperty(ref _集结状态, value);
    }
    /// <summary>
    /// Flips SelectedAll first, then copies the new value to every row. Repeated calls therefore
    /// alternate between selecting all and clearing all. On an empty list only the flag flips.
    /// </summary>
    public void 全选我的武将()
    {
        SelectedAll = !SelectedAll;
        foreach (var animalViewModel in AnimalList)
        {
            animalViewModel.Selected = SelectedAll;
        }
    }

    /// <summary>
    /// Visibility of the general picker. The attack and join-rally buttons open it; 确认发起进攻 and
    /// 关闭我的武将 close it.
    /// </summary>
    private bool _显示我的武将;
    public bool 显示我的武将
    {
        get => _显示我的武将;
        set => SetProperty(ref _显示我的武将, value);
    }

    /// <summary>
    /// Opens the picker in attack mode and asks the server for the remaining generals. The reply
    /// handler rebuilds AnimalList with fresh rows whose Selected starts false, so SelectedAll is
    /// reset to match.
    /// </summary>
    public void 点击发起进攻按钮()
    {
        显示我的武将 = true;
        可用武将目的 = FreeAnimalPurpose.发起进攻;
        SelectedAll = false;
        NetworkFactory.SendOperationEvent(OperationEventCode.皇城武将_余留武将列表);
    }

    /// <summary>
    /// Closes the picker, then sends the Ids of the selected rows. The purpose stored when the
    /// picker was opened decides which operation is sent.
    /// </summary>
    public void 确认发起进攻()
    {
        显示我的武将 = false;
        var selectedItems = new List<ObjectId>();
        foreach (var animalViewModel in AnimalList)
        {
            if (animalViewModel.Selected)
            {
                selectedItems.Add(animalViewModel.Id);
            }
        }

        // With nothing selected, no request is sent and a bubble message asks for at least one
        // general. The picker has already been closed by then.
        if (selectedItems.Count > 0)
        {
            // Only 加入集结 has its own branch; 发起进攻 and 发起集结 both reach the 发起进攻 request. The Ids
            // travel as one ObjectId array inside the parameter array.
            if (可用武将目的 == FreeAnimalPurpose.加入集结)
            {
                NetworkFactory.SendOperationEvent(OperationEventCode.皇城信息_加入集结, new object[]
                {
                    selectedItems.ToArray()
                });
                return;
            }
            NetworkFactory.SendOperationEvent(OperationEventCode.皇城信息_发起进攻, new object[]
            {
                selectedItems.ToArray()
            });
        }
        else
        {
            视图_冒泡消息.ShowMessage("请选择至少一个武将");
        }
        
    }

    /// <summary>
    /// Why the picker was opened. Within this class only 确认发起进攻 reads it, and it branches on 加入集结
    /// alone.
    /// </summary>
    public enum FreeAnimalPurpose : byte
    {
        发起进攻,
        发起集结,
        加入集结,
    }

    private FreeAnimalPurpose _可用武将目的;
    public FreeAnimalPurpose 可用武将目的
    {
        get => _可用武将目的;
        set => SetProperty(ref _可用武将目的, value);
    }

    /// <summary>
    /// The rally buttons each send a parameterless operation and set no local state. The screen's
    /// rally fields change only when the 帮派集结 and 集结 events are handled.
    /// </summary>
    public void 点击发起集结按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派集结_发起集结);
    }

    public void 点击取消集结按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派集结_撤销集结);
    }

    public void 点击加速集结按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.帮派集结_加速);
    }

    /// <summary>
    /// Same steps as 点击发起进攻按钮 but with purpose 加入集结, so confirming sends the join request instead
    /// of an attack.
    /// </summary>
    public void 点击加入集结按钮()
    {
        显示我的武将 = true;
        可用武将目的 = FreeAnimalPurpose.加入集结;
        SelectedAll = false;
        NetworkFactory.SendOperationEvent(OperationEventCode.皇城武将_余留武将列表);
    }

    public void 关闭我的武将()
    {
        显示我的武将 = false;
    }

    /// <summary>
    /// A march row's ClickCommand sets this to true together with 部队领导名 and also requests that
    /// troop's details; 关闭部队详情 hides it.
    /// </summary>
    private bool _显示部队详情;
    public bool 显示部队详情
    {
        get => _显示部队详情;
        set => SetProperty(ref _显示部队详情, value);
    }

    public void 关闭部队详情()
    {
        显示部队详情 = false;
    }

    private string _部队领导名;
    public string 部队领导名
    {
        get => _部队领导名;
        set => SetProperty(ref _部队领导名, value);
    }

    /// <summary>
    /// One-second heartbeat. After the wait it ticks each list and the rally timer, then starts a
    /// fresh coroutine of itself, so the single call in OnStart keeps it running. Each extra call
    /// would start a second chain and count down twice per second.
    /// </summary>
    private IEnumerator TimeCountDown()
    {
        yield return new WaitForSeconds(1);
        // An exception from any tick is swallowed so the restart below still runs. Items after the
        // failing one miss their tick for that second, and so does the rally timer.
        try
        {
            for (int i = 0; i < 行军中列表.Count; i++)
            {
                行军中列表[i].Tick();
            }
            for (int i = 0; i < 等待中列表.Count; i++)
            {
                等待中列表[i].Tick();
            }
            for (int i = 0; i < 进攻中列表.Count; i++)
            {
                进攻中列表[i].Tick();
            }
            for (int i = 0; i < 防守中列表.Count; i++)
            {
                防守中列表[i].Tick();
            }
            for (int i = 0; i < 我的部队.Count; i++)
            {
                我的部队[i].Tick();
            }
            for (int i = 0; i < 集结目的地.Count; i++)
            {
                集结目的地[i].Tick();
            }
            for (int i = 0; i < 帮派排行.Count; i++)
            {
                帮派排行[i].Tick();
            }
            更新集结时间();
        }
        catch (Exception)
        {
        }
        // The restart sits outside the try block, so the chain keeps going after errors; it has no
        // stop condition of its own.
        StartCoroutine(TimeCountDown());
    }

    /// <summary>
    /// Decrements first, then formats. With 集结中 and 5 seconds left, the value becomes 4 and the
    /// text is SecondFormat(4). With 1 left, it becomes 0, fails the greater-than-zero test and
    /// shows 已抵达. Any status other than 集结中 or 准备中 also shows 已抵达, whatever the time.
    /// </summary>
    private void 更新集结时间()
    {
        if (集结剩余时间 > 0)
        {
            集结剩余时间--;
        }

        if (集结状态 == KingBattleStatus.集结中 && 集结剩余时间 > 0)
        {
            集结剩余时间描述 = GameUtils.SecondFormat(集结剩余时间);
            return;
        }

        if (集结状态 == KingBattleStatus.准备中 && 集结剩余时间 > 0)
        {
            集结剩余时间描述 = GameUtils.SecondFormat(集结剩余时间);
            return;
        }

        集结剩余时间描述 = "已抵达";
    }

    /// <summary>
    /// The member names double as the strings ClickPageTab parses, so renaming a member changes
    /// which button string selects it.
    /// </summary>
    public enum KingBattlePageTab : byte
    {
        长安,
        战场,
        战报,
        我的,
    }

    private KingBattlePageTab _pageTab;
    public KingBattlePageTab PageTab
    {
        get => _pageTab;
        set => SetProperty(ref _pageTab, value);
    }

    /// <summary>
    /// Parses the button's string into a tab; a string that fails to parse falls back to 長安's enum
    /// member 长安. Enum.TryParse also accepts numeric text, so "1" selects 战场.
    /// </summary>
    public void ClickPageTab(string tabName)
    {
        
        if (Enum.TryParse(tabName, out KingBattlePageTab pageTab))
        {
            PageTab = pageTab;
        }
        else
        {
            PageTab = KingBattlePageTab.长安;
        }

        // Opening 我的 or 战报 re-queries the server for that list and clears its red dot. 战场 sends
        // nothing and only clears its red dot. 长安 does nothing further.
        if (PageTab == KingBattlePageTab.我的)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.皇城信息_我的部队);
            我的部队红点 = false;
        }
        else if (PageTab == KingBattlePageTab.战场)
        {
            战场红点 = false;
        }
        else if (PageTab == KingBattlePageTab.战报)
        {
            // 查询战报列表
            NetworkFactory.SendOperationEvent(OperationEventCode.皇城信息_战报列表);
            战报红点 = false;
        }
    }

    /// <summary>
    /// Starts the single countdown chain described at TimeCountDown.
    /// </summary>
    protected override void OnStart()
    {
        StartCoroutine(TimeCountDown());
    }

    /// <summary>
    /// Sends 帮政详细 each time the view begins to show.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.帮政详细);
    }

    protected override void OnShowFinished()
    {
    }

    /// <summary>
    /// Tells the server to stop the screen's queries as hiding starts. The sub-event subscriptions
    /// stay until OnDisable.
    /// </summary>
    protected override void OnHideStart()
    {
        //取消查询
        NetworkFactory.SendOperationEvent(OperationEventCode.皇城信息_取消查询);
    }

    protected override void OnHideFinished()
    {
    }
    /// <summary>
    /// Reads the list at parameter key 1, clears AnimalList and rebuilds it. Each entry is
    /// deserialized into a KingBattleAnimalContract and matched to its AnimalObject meta by
    /// AnimalType.
    /// </summary>
    void On皇城争夺战_可用武将列表(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList dataList);
        
        AnimalList.Clear();
        // The foreach casts each element to Dictionary<byte, object>, so the server list must hold
        // only such dictionaries.
        foreach (Dictionary<byte, object> serializedItem in dataList)
        {
            var animal = new KingBattleAnimalContract();
            Hope.Common.Protocol.NetworkDataContract<KingBattleAnimalContract>.Deserialize(serializedItem, animal);
            
            var vm = new AttackMemberViewModel(animal.Star, animal.Power);

            var meta = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p => p.Id == animal.AnimalType);
            // Entries without matching meta are dropped, so the list can be shorter than the
            // server's. The meta supplies the prefab model and its name.
            if (meta != null)
            {
                // 武将模型
                vm.Id = animal.Id;
                vm.ModelMeta = meta.PrefabModel;
                vm.ModelName = meta.PrefabModel.Name;
                vm.AnimalName = animal.Name;
                // The lambda captures this row, so a click toggles only this row's Selected flag.
                vm.SelectCommand = new DelegateCommand(() => OnClickSelectCommand(vm));
                AnimalList.Add(vm);
            }
            
        }
        Debug.LogFormat("AnimalList is " + AnimalList.Count);
    }

    /// <summary>
    /// Toggles the row and leaves SelectedAll untouched.
    /// </summary>
    private void OnClickSelectCommand(AttackMemberViewModel vm)
    {
        vm.Selected = !vm.Selected;
    }

    /// <summary>
    /// Same rebuild as the available-generals handler, but into 部队武将列表. These rows also get a
    /// select command, although nothing in this class reads their selection.
    /// </summary>
    private void On皇城争夺战_队伍详情(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out  IList dataList);
        
        部队武将列表.Clear();
        foreach (Dictionary<byte, object> serializedItem in dataList)
        {

            KingBattleAnimalContract animal = new KingBattleAnimalContract();
            Hope.Common.Protocol.NetworkDataContract<KingBattleAnimalContract>.Deserialize(serializedItem, animal);

            var vm = new AttackMemberViewModel(animal.Star, animal.Power);

            var meta = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p => p.Id == animal.AnimalType);
            if (meta != null)
            {
                // 武将模型
                vm.Id = animal.Id;
                vm.ModelMeta = meta.PrefabModel;
                vm.ModelName = meta.PrefabModel.Name;
                vm.AnimalName = animal.Name;
                vm.SelectCommand = new DelegateCommand(() => OnClickSelectCommand(vm));
                部队武将列表.Add(vm);
            }
            
        }
        Debug.LogFormat("部队武将列表 is " + 部队武将列表.Count);
        
    }

    #region 我的部队 全量刷新 单个刷新

    /// <summary>
    /// The whole parameter dictionary is the contract. A row that already has the same Id is re-set
    /// in place, so repeated adds never duplicate it. In either case the 我的 red dot lights, even if
    /// that tab is open.
    /// </summary>
    private void On皇城争夺战_我的部队_添加(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_我的部队_添加");
        KingBattleMarchContract contract = new KingBattleMarchContract();
        Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var item = 我的部队.FirstOrDefault(_ => _.Id == contract.Id);
        if (item == null)
        {
            item = new MarchItemViewModel(contract);
            我的部队.Add(item);
        }
        else
        {
            item.Setup(contract);
        }

        我的部队红点 = true;
    }

    /// <summary>
    /// Updates apply only to a row that is already present. An update for an unknown Id is ignored,
    /// not inserted.
    /// </summary>
    private void On皇城争夺战_我的部队_更新(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_我的部队_更新");
        KingBattleMarchContract contract = new KingBattleMarchContract();
        Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var item = 我的部队.FirstOrDefault(_ => _.Id == contract.Id);
        item?.Setup(contract);
        
    }

    /// <summary>
    /// The Id of the row to remove is at parameter key 1; an unknown Id changes nothing.
    /// </summary>
    private void On皇城争夺战_我的部队_删除(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_我的部队_删除");
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        var item = 我的部队.FirstOrDefault(_ => _.Id == id);
        if (item != null)
        {
            我的部队.Remove(item);
        }
    }

    /// <summary>
    /// Replaces the list from key 1 without touching the red dot. Entries are appended in server
    /// order, with no de-duplication by Id.
    /// </summary>
    private void On皇城争夺战_我的部队_全量刷新(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_我的部队_全量刷新");
        GameUtils.TryReadDic(response.Parameters, 1, out IList dataList);
        我的部队.Clear();
        foreach (Dictionary<byte, object> serializedItem in dataList)
        {

            var contract = new KingBattleMarchContract();
            Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(serializedItem, contract);
            var item = new MarchItemViewModel(contract);
            我的部队.Add(item);
        }
    }
    #endregion

    #region 进攻中处理

    /// <summary>
    /// Same upsert as the 我的部队 add, but it lights the 战场 red dot. The 等待中, 行军中 and 防守中 adds behave
    /// the same way on their own lists.
    /// </summary>
    private void On皇城争夺战_进攻_进攻中_添加(EventData response)
    {
        KingBattleMarchContract contract = new KingBattleMarchContract();
        Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var item = 进攻中列表.FirstOrDefault(_ => _.Id == contract.Id);
        if (item == null)
        {
            item = new MarchItemViewModel(contract);
            进攻中列表.Add(item);
        }
        else
        {
            item.Setup(contract);
        }

        战场红点 = true;
    }

    /// <summary>
    /// As with the other lists, only an existing row is patched.
    /// </summary>
    private void On皇城争夺战_进攻_进攻中_更新(EventData response)
    {
        KingBattleMarchContract contract = new KingBattleMarchContract();
        Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var item = 进攻中列表.FirstOrDefault(_ => _.Id == contract.Id);
        item?.Setup(contract);
        
    }

    /// <summary>
    /// Removes by the Id at key 1; an unknown Id is ignored.
    /// </summary>
    private void On皇城争夺战_进攻_进攻中_删除(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        var item = 进攻中列表.FirstOrDefault(_ => _.Id == id);
        if (item != null)
        {
            进攻中列表.Remove(item);
        }
    }

    /// <summary>
    /// Clears first, so an empty server list leaves the attacking list empty.
    /// </summary>
    private void On皇城争夺战_进攻_进攻中_全量刷新(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList dataList);
        进攻中列表.Clear();
        foreach (Dictionary<byte, object> serializedItem in dataList)
        {

            var contract = new KingBattleMarchContract();
            Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(serializedItem, contract);
            var item = new MarchItemViewModel(contract);
            进攻中列表.Add(item);
        }
    }

    #endregion
    #region 等待中处理

    /// <summary>
    /// Waiting marches light the same 战场 dot as attacking ones.
    /// </summary>
    private void On皇城争夺战_进攻_等待中_添加(EventData response)
    {
        KingBattleMarchContract contract = new KingBattleMarchContract();
        Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var item = 等待中列表.FirstOrDefault(_ => _.Id == contract.Id);
        if (item == null)
        {
            item = new MarchItemViewModel(contract);
            等待中列表.Add(item);
        }
        else
        {
            item.Setup(contract);
        }

        战场红点 = true;
    }

    private void On皇城争夺战_进攻_等待中_更新(EventData response)
    {
        KingBattleMarchContract contract = new KingBattleMarchContract();
        Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var item = 等待中列表.FirstOrDefault(_ => _.Id == contract.Id);
        item?.Setup(contract);
        
    }

    private void On皇城争夺战_进攻_等待中_删除(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        var item = 等待中列表.FirstOrDefault(_ => _.Id == id);
        if (item != null)
        {
            等待中列表.Remove(item);
        }
    }

    /// <summary>
    /// Logs the received count, then clears and rebuilds the waiting list in server order.
    /// </summary>
    private void On皇城争夺战_进攻_等待中_全量刷新(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList dataList);
        Debug.LogFormat("On皇城争夺战_进攻_等待中_全量刷新 {0}", dataList.Count);
        等待中列表.Clear();
        foreach (Dictionary<byte, object> serializedItem in dataList)
        {

            var contract = new KingBattleMarchContract();
            Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(serializedItem, contract);
            var item = new MarchItemViewModel(contract);
            等待中列表.Add(item);
        }
    }

    #endregion
    #region 行军中处理

    /// <summary>
    /// Marching entries are upserted by Id and light the 战场 dot.
    /// </summary>
    private void On皇城争夺战_进攻_行军中_添加(EventData response)
    {
        KingBattleMarchContract contract = new KingBattleMarchContract();
        Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var item = 行军中列表.FirstOrDefault(_ => _.Id == contract.Id);
        if (item == null)
        {
            item = new MarchItemViewModel(contract);
            行军中列表.Add(item);
        }
        else
        {
            item.Setup(contract);
        }

        战场红点 = true;
    }

    private void On皇城争夺战_进攻_行军中_更新(EventData response)
    {
        KingBattleMarchContract contract = new KingBattleMarchContract();
        Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var item = 行军中列表.FirstOrDefault(_ => _.Id == contract.Id);
        item?.Setup(contract);
        
    }

    private void On皇城争夺战_进攻_行军中_删除(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        var item = 行军中列表.FirstOrDefault(_ => _.Id == id);
        if (item != null)
        {
            行军中列表.Remove(item);
        }
    }

    /// <summary>
    /// Full rebuild of the marching list from key 1, in server order.
    /// </summary>
    private void On皇城争夺战_进攻_行军中_全量刷新(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList dataList);
        行军中列表.Clear();
        foreach (Dictionary<byte, object> serializedItem in dataList)
        {

            var contract = new KingBattleMarchContract();
            Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(serializedItem, contract);
            var item = new MarchItemViewModel(contract);
            行军中列表.Add(item);
        }
    }

    #endregion


    #region 防守中处理

    /// <summary>
    /// Logs the count, then replaces the defence list from key 1.
    /// </summary>
    private void On皇城争夺战_防守列表_全量刷新(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList dataList);
        Debug.LogFormat("On皇城争夺战_防守列表_全量刷新 {0}", dataList.Count);
        防守中列表.Clear();
        foreach (Dictionary<byte, object> serializedItem in dataList)
        {

            var contract = new KingBattleMarchContract();
            Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(serializedItem, contract);
            var item = new MarchItemViewModel(contract);
            防守中列表.Add(item);
        }
    }

    private void On皇城争夺战_防守列表_更新(EventData response)
    {
        KingBattleMarchContract contract = new KingBattleMarchContract();
        Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var item = 防守中列表.FirstOrDefault(_ => _.Id == contract.Id);
        item?.Setup(contract);
        
    }

    private void On皇城争夺战_防守列表_删除(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        var item = 防守中列表.FirstOrDefault(_ => _.Id == id);
        if (item != null)
        {
            防守中列表.Remove(item);
        }
    }

    /// <summary>
    /// Defence entries light 战场 too, the same dot used by the three attack lists.
    /// </summary>
    private void On皇城争夺战_防守列表_添加(EventData response)
    {
        KingBattleMarchContract contract = new KingBattleMarchContract();
        Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var item = 防守中列表.FirstOrDefault(_ => _.Id == contract.Id);
        if (item == null)
        {
            item = new MarchItemViewModel(contract);
            防守中列表.Add(item);
        }
        else
        {
            item.Setup(contract);
        }

        战场红点 = true;
    }
    #endregion


    /// <summary>
    /// One march or troop row. Contract values come only through Setup, so a repeated add or update
    /// replaces them all but keeps the commands and the TimeStr already shown.
    /// </summary>
    public class MarchItemViewModel : BindableObject
    {
        private ObjectId _id;

        public ObjectId Id
        {
            get => _id;
            set => SetProperty(ref _id, value, nameof(Id), false);
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, nameof(ClickCommand), false);
        }

        private ICommand _speedCommand;

        public ICommand SpeedCommand
        {
            get => _speedCommand;
            set => SetProperty(ref _speedCommand, value, nameof(SpeedCommand), false);
        }

        private ICommand _backCommand;

        public ICommand BackCommand
        {
            get => _backCommand;
            set => SetProperty(ref _backCommand, value, nameof(BackCommand), false);
        }

        private string _leaderName;

        public string LeaderName
        {
            get => _leaderName;
            set => SetProperty(ref _leaderName, value, nameof(LeaderName), false);
        }

        private string _factionName;

        public string FactionName
        {
            get => _factionName;
            set => SetProperty(ref _factionName, value, nameof(FactionName), false);
        }

        private int _totalPower;
        public int TotalPower
        {
            get => _totalPower;
            set => SetProperty(ref _totalPower, value, nameof(TotalPower), false);
        }

        private int _animalAmount;

        public int AnimalAmount
        {
            get => _animalAmount;
            set => SetProperty(ref _animalAmount, value, nameof(AnimalAmount), false);
        }

        private int _second;

        public int Second
        {
            get => _second;
            set => SetProperty(ref _second, value, nameof(Second), false);
        }

        private bool _isGroup;

        public bool IsGroup
        {
            get => _isGroup;
            set => SetProperty(ref _isGroup, value, nameof(IsGroup), false);
        }
        private string _timeStr;

        public string TimeStr
        {
            get => _timeStr;
            set => SetProperty(ref _timeStr, value, nameof(TimeStr), false);
        }

        private KingBattleStatus _status;

        public KingBattleStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value, nameof(Status), false);
        }


        /// <summary>
        /// Setup runs before the commands exist. The commands are created once per row and survive
        /// later Setup calls.
        /// </summary>
        public MarchItemViewModel(KingBattleMarchContract marchContract)
        {
            Setup(marchContract);
            SpeedCommand = new DelegateCommand(OnClickSpeedCommand);
            BackCommand = new DelegateCommand(OnClickBackCommand);
            ClickCommand = new DelegateCommand(OnClickCommand);
        }

        /// <summary>
        /// Opens the troop-detail panel on Instance, copies this row's leader name into it and
        /// requests the detail by this row's Id.
        /// </summary>
        private void OnClickCommand()
        {
            Instance.显示部队详情 = true;
            Instance.部队领导名 = LeaderName;
            NetworkFactory.SendOperationEvent(OperationEventCode.皇城信息_部队详细, new object[]{Id});
        }

        /// <summary>
        /// The back and speed buttons each send one operation carrying only this row's Id. The row
        /// is not changed locally; it waits for the server's update or delete event.
        /// </summary>
        private void OnClickBackCommand()
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.皇城信息_取消攻击目标, new object[]{Id});
        }

        private void OnClickSpeedCommand()
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.皇城信息_撤销, new object[]{Id});
        }

        /// <summary>
        /// Copies every displayed contract field. TimeStr is not set here, so the countdown text
        /// first appears on the next Tick.
        /// </summary>
        public void Setup(KingBattleMarchContract marchContract)
        {
            Id = marchContract.Id;
            LeaderName = marchContract.OwnerName;
            FactionName = marchContract.FactionName;
            Second = marchContract.Second;
            AnimalAmount = marchContract.AnimalAmount;
            Status = marchContract.Status;
            IsGroup = marchContract.IsGroup;
            TotalPower = marchContract.TotalPower;
        }

        /// <summary>
        /// Counts down only while Second is positive. A value of 3 becomes 2 and shows
        /// SecondFormat(2); a value of 1 becomes 0 and shows 已抵达. At 0 nothing changes, so 已抵达
        /// stays.
        /// </summary>
        public void Tick()
        {
            if (Second > 0)
            {
                Second--;
                if (Second <= 0)
                {
                    TimeStr = "已抵达";
                }
                else
                {
                    TimeStr = GameUtils.SecondFormat(Second);
                }
            }
        }
    }

    /// <summary>
    /// A ranking row whose timer counts up instead of down; only rows flagged Active advance.
    /// </summary>
    public class RankItemViewModel : BindableObject
    {

        private string _factionName;

        public string FactionName
        {
            get => _factionName;
            set => SetProperty(ref _factionName, value, nameof(FactionName), false);
        }

        private int _second;

        public int Second
        {
            get => _second;
            set => SetProperty(ref _second, value, nameof(Second), false);
        }

        private bool _active;

        public bool Active
        {
            get => _active;
            set => SetProperty(ref _active, value, nameof(Active), false);
        }

        private string _timeStr;

        public string TimeStr
        {
            get => _timeStr;
            set => SetProperty(ref _timeStr, value, nameof(TimeStr), false);
        }
        
        /// <summary>
        /// Formats the starting time at once, so the text shows before the first tick.
        /// </summary>
        public RankItemViewModel(int second)
        {
            Second = second;
            TimeStr = GameUtils.SecondFormat(Second);
        }

        /// <summary>
        /// An Active row holding 59 seconds moves to 60 and is reformatted. Inactive rows keep
        /// their time and text.
        /// </summary>
        public void Tick()
        {
            if (Active)
            {
                Second++;
                TimeStr = GameUtils.SecondFormat(Second);
            }
        }
        
    }

    /// <summary>
    /// Key 1 holds an Id, key 2 the faction name and key 3 the ranking list. The list is rebuilt
    /// and then sorted so the largest Second comes first.
    /// </summary>
    private void On皇城争夺战_刷新长安(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        GameUtils.TryReadDic(response.Parameters, 2, out string 帮派名称);
        GameUtils.TryReadDic(response.Parameters, 3, out IList dataList);
        
        帮派排行.Clear();
        FactionName = 帮派名称;
        // Reset to false before the check, so a null or empty name hides the label.
        ShowFactionName = false;
        if (!string.IsNullOrEmpty(FactionName))
        {
            ShowFactionName = true;
        }
        Debug.LogFormat("ShowFactionName is " + ShowFactionName);

        foreach (Dictionary<byte, object> serializedItem in dataList)
        {
            var data = new KingRankItemContract();
            Hope.Common.Protocol.NetworkDataContract<KingRankItemContract>.Deserialize(serializedItem, data);

            帮派排行.Add(new RankItemViewModel(data.Second)
            {
                FactionName = data.FactionName,
                Active = data.Active
            });
        }
        // Compares y to x for descending order. Seconds 30, 90 and 60 end up ordered 90, 60, 30.
        帮派排行.Sort((x, y) => y.Second.CompareTo(x.Second));
    }

    /// <summary>
    /// Replaces the battle-log list from key 1 in server order. Unlike 添加战报, it neither sorts nor
    /// lights the red dot.
    /// </summary>
    private void On皇城争夺战_战报列表(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList dataList);
        
        战报列表.Clear();

        foreach (Dictionary<byte, object> serializedItem in dataList)
        {
            var contract = new KingBattleLogContract();
            Hope.Common.Protocol.NetworkDataContract<KingBattleLogContract>.Deserialize(serializedItem, contract);
            var vm = new KingBattleLogViewModel(contract);
            战报列表.Add(vm);
        }
    }

    /// <summary>
    /// Adds a log only when its BattleId is new; an existing row is left as it is, not updated. In
    /// both cases the red dot lights and the list is re-sorted newest first.
    /// </summary>
    private void On皇城争夺战_添加战报(EventData response)
    {
        KingBattleLogContract contract = new KingBattleLogContract();
        Hope.Common.Protocol.NetworkDataContract<KingBattleLogContract>.Deserialize(response.Parameters, contract);
        Debug.LogFormat($"On皇城争夺战_添加战报");

        var vm = 战报列表.FirstOrDefault(p => p.Id == contract.BattleId);
        if (vm == null)
        {
            vm = new KingBattleLogViewModel(contract);
            战报列表.Add(vm); 
        }

        战报红点 = true;
        // CreatedAt compared y to x puts the latest log at index 0.
        战报列表.Sort((x, y) => y.CreatedAt.CompareTo(x.CreatedAt));
    }

    /// <summary>
    /// Filled only by the two log handlers above.
    /// </summary>
    public ObservableList<KingBattleLogViewModel> 战报列表 { get; }  = new ObservableList<KingBattleLogViewModel>();
    /// <summary>
    /// Snapshot of one battle log, copied field by field in the constructor; nothing in this class
    /// changes it afterwards.
    /// </summary>
    public class KingBattleLogViewModel : BindableObject
    {
        private MongoDB.Bson.ObjectId _id;

        public MongoDB.Bson.ObjectId Id
        {
            get => _id;
            set => SetProperty(ref _id, value, nameof(Id), false);
        }
        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, nameof(ClickCommand), false);
        }
        
        private bool _redWin;

        public bool RedWin
        {
            get => _redWin;
            set => SetProperty(ref _redWin, value, nameof(RedWin), false);
        }
        
        private string _blueFactionName;

        public string BlueFactionName
        {
            get => _blueFactionName;
            set => SetProperty(ref _blueFactionName, value, nameof(BlueFactionName), false);
        }
        
        private string _redFactionName;

        public string RedFactionName
        {
            get => _redFactionName;
            set => SetProperty(ref _redFactionName, value, nameof(RedFactionName), false);
        }
        private int _blueAllAnimalAmount;

        public int BlueAllAnimalAmount
        {
            get => _blueAllAnimalAmount;
            set => SetProperty(ref _blueAllAnimalAmount, value, nameof(BlueAllAnimalAmount), false);
        }
        private int _redAllAnimalAmount;

        public int RedAllAnimalAmount
        {
            get => _redAllAnimalAmount;
            set => SetProperty(ref _redAllAnimalAmount, value, nameof(RedAllAnimalAmount), false);
        }
        private int _blueLoseAnimalAmount;

        public int BlueLoseAnimalAmount
        {
            get => _blueLoseAnimalAmount;
            set => SetProperty(ref _blueLoseAnimalAmount, value, nameof(BlueLoseAnimalAmount), false);
        }
        private int _redLoseAnimalAmount;

        public int RedLoseAnimalAmount
        {
            get => _redLoseAnimalAmount;
            set => SetProperty(ref _redLoseAnimalAmount, value, nameof(RedLoseAnimalAmount), false);
        }
        
        private int _blueAllPower;
        public int BlueAllPower
        {
            get => _blueAllPower;
            set => SetProperty(ref _blueAllPower, value, nameof(BlueAllPower), false);
        }
        
        private int _blueLosePower;
        public int BlueLosePower
        {
            get => _blueLosePower;
            set => SetProperty(ref _blueLosePower, value, nameof(BlueLosePower), false);
        }
        
        private int _redAllPower;

        public int RedAllPower
        {
            get => _redAllPower;
            set => SetProperty(ref _redAllPower, value, nameof(RedAllPower), false);
        }
        
        private int _redLosePower;

        public int RedLosePower
        {
            get => _redLosePower;
            set => SetProperty(ref _redLosePower, value, nameof(RedLosePower), false);
        }
        private DateTime _createdAt;

        public DateTime CreatedAt
        {
            get => _createdAt;
            set => SetProperty(ref _createdAt, value, nameof(CreatedAt), false);
        }

        /// <summary>
        /// Id takes the contract's BattleId, which is the key 添加战报 matches on.
        /// </summary>
        public KingBattleLogViewModel(KingBattleLogContract contract)
        {
            Id = contract.BattleId;
            CreatedAt = contract.CreatedAt;
            RedWin = contract.RedWin;
            BlueAllPower = contract.BlueAllPower;
            RedAllPower = contract.RedAllPower;
            BlueFactionName = contract.BlueFactionName;
            RedFactionName = contract.RedFactionName;
            BlueLosePower = contract.BlueLosePower;
            RedLosePower = contract.RedLosePower;
            BlueLoseAnimalAmount = contract.BlueLoseAnimalAmount;
            RedLoseAnimalAmount = contract.RedLoseAnimalAmount;
            BlueAllAnimalAmount = contract.BlueAllAnimalAmount;
            RedAllAnimalAmount = contract.RedAllAnimalAmount;
            ClickCommand = new DelegateCommand(OnClick);
        }

        /// <summary>
        /// Requests the full report for this log by its BattleId.
        /// </summary>
        private void OnClick()
        {
           NetworkFactory.SendOperationEvent(OperationEventCode.皇城_战报详细, new object[] {Id});
        }
    }


    /// <summary>
    /// Row for one general. Only Star and Power come through the constructor. The list handlers set
    /// Id, ModelMeta, ModelName, AnimalName and SelectCommand afterwards.
    /// </summary>
    public class AttackMemberViewModel : BindableObject
    {
        /// <summary>
        /// Plain fields, so changing them raises no property notifications.
        /// </summary>
        public ModelObject ModelMeta;
        /// <summary>
        /// Countdown read and decremented by UpdateCountDown. It is a short, so it holds at most
        /// 32767 seconds.
        /// </summary>
        public short RemainSecond = 0;

        private MongoDB.Bson.ObjectId _id;
        private ICommand _clickCommand;
        private string _animalName;
        private string _ownerName;
        private string _cityName;
        private string _travelInfo;
        private string _factionName;
        private CityAnimalStatus _status;
        private string _modelName;
        private int _level;
        private int _star;
        private int _power;
        private bool _selected;
        private ICommand _selectCommand;
        private ICommand _attackCommand;
        private ICommand _cancelCommand;
        private ICommand _viewCommand;
        private ICommand _speedUpCommand;

        public MongoDB.Bson.ObjectId Id
        {
            get => _id;
            set => SetProperty(ref _id, value, nameof(Id), false);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, nameof(ClickCommand), false);
        }

        public string AnimalName
        {
            get => _animalName;
            set => SetProperty(ref _animalName, value, nameof(AnimalName), false);
        }

        public string OwnerName
        {
            get => _ownerName;
            set => SetProperty(ref _ownerName, value, nameof(OwnerName), false);
        }

        public string CityName
        {
            get => _cityName;
            set => SetProperty(ref _cityName, value, nameof(CityName), false);
        }


        public string TravelInfo
        {
            get => _travelInfo;
            set => SetProperty(ref _travelInfo, value, nameof(TravelInfo), false);
        }

        public string FactionName
        {
            get => _factionName;
            set => SetProperty(ref _factionName, value, nameof(FactionName), false);
        }


        public CityAnimalStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value, nameof(Status), false);
        }

        public string ModelName
        {
            get => _modelName;
            set => SetProperty(ref _modelName, value, nameof(ModelName), false);
        }

        public int Level
        {
            get => _level;
            set => SetProperty(ref _level, value, nameof(Level), false);
        }

        public int Star
        {
            get => _star;
            set => SetProperty(ref _star, value, nameof(Star), false);
        }

        public int Power
        {
            get => _power;
            set => SetProperty(ref _power, value, nameof(Power), false);
        }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value, nameof(Selected), false);
        }

        public ICommand SelectCommand
        {
            get => _selectCommand;
            set => SetProperty(ref _selectCommand, value, nameof(SelectCommand), false);
        }

        public ICommand AttackCommand
        {
            get => _attackCommand;
            set => SetProperty(ref _attackCommand, value, nameof(AttackCommand), false);
        }

        public ICommand CancelCommand
        {
            get => _cancelCommand;
            set => SetProperty(ref _cancelCommand, value, nameof(CancelCommand), false);
        }

        public ICommand ViewCommand
        {
            get => _viewCommand;
            set => SetProperty(ref _viewCommand, value, nameof(ViewCommand), false);
        }
      

        public ICommand SpeedUpCommand
        {
            get => _speedUpCommand;
            set => SetProperty(ref _speedUpCommand, value, nameof(SpeedUpCommand), false);
        }


        public AttackMemberViewModel(byte star, int power)
        {
            Star = star;
            Power = power;
        }

        /// <summary>
        /// Builds TravelInfo from Status. 空闲 shows the status name. 屯扎 shows the name, plus
        /// CityName when showCityName is set. Other statuses count RemainSecond down by one per
        /// call.
        /// </summary>
        public void UpdateCountDown(bool showCityName)
        {
            
            if (Status == CityAnimalStatus.空闲 || Status == CityAnimalStatus.屯扎)
            {
                if (Status == CityAnimalStatus.空闲)
                {
                    TravelInfo = Status.ToString();
                }
                else if (Status == CityAnimalStatus.屯扎)
                {
                    if (showCityName)
                    {
                        TravelInfo = Status + CityName;
                    }
                    else
                    {
                        TravelInfo = Status.ToString();
                    }
                }
            }
            else
            {
                // Once the countdown is 0 or below, the last text stays as it is.
                if (RemainSecond <= 0)
                    return;
                if (RemainSecond > 0)
                {
                    // The decrement comes before formatting, so the shown time is the new value.
                    // Statuses other than 行军去 and 回城 still lose a second but get no new text.
                    RemainSecond--;
                    TimeSpan timeSpan = TimeSpan.FromSeconds(RemainSecond);
                    if (Status == CityAnimalStatus.行军去)
                    {
                        // Above an hour, the text uses hh:mm:ss: 3700 becomes 3699 and reads
                        // 01:01:39抵达. Otherwise it uses mm:ss: 90 becomes 89 and reads 01:29抵达.
                        // With showCityName set, the city goes on a new line.
                        if (RemainSecond > 3600)
                        {
                            if (showCityName)
                            {
                                TravelInfo = timeSpan.ToString("hh\\:mm\\:ss") + "抵达\n" + CityName;
                            }
                            else
                            {
                                TravelInfo = timeSpan.ToString("hh\\:mm\\:ss") + "抵达";
                            }
                        }
                        else
                        {
                            if (showCityName)
                            {
                                TravelInfo = timeSpan.ToString("mm\\:ss") + "抵达\n" + CityName;
                            }
                            else
                            {
                                TravelInfo = timeSpan.ToString("mm\\:ss") + "抵达";
                            }
                        }
                    }
                    else if (Status == CityAnimalStatus.回城)
                    {
                        // Returning troops use the same threshold. At 89 seconds the text reads
                        // 01:29后返回, or 01:29从 followed by the city and 返回 when showCityName is
                        // set.
                        if (RemainSecond > 3600)
                        {
                            if (showCityName)
                            {
                                TravelInfo = timeSpan.ToString("hh\\:mm\\:ss") + "从" + CityName + "返回";
                            }
                            else
                            {
                                TravelInfo = timeSpan.ToString("hh\\:mm\\:ss") + "后返回";
                            }
                        }
                        else
                        {
                            if (showCityName)
                            {
                                TravelInfo = timeSpan.ToString("mm\\:ss") + "从" + CityName + "返回";
                            }
                            else
                            {
                                TravelInfo = timeSpan.ToString("mm\\:ss") + "后返回";
                            }
                        }
                    }
                }
            }
            
        }

    }

    /// <summary>
    /// Key 1 holds the rally itself as a serialized contract and key 2 its member marches. The
    /// rally's owner, Second and Status seed the screen-level countdown run by 更新集结时间, and 集结目的地 is
    /// rebuilt from the members.
    /// </summary>
    void On皇城争夺战_帮派集结_全量刷新(EventData response)
    {
        KingBattleMarchContract contract = new KingBattleMarchContract();
        GameUtils.TryReadDic(response.Parameters, 1, out Dictionary<byte, object> serializedItem);
        GameUtils.TryReadDic(response.Parameters, 2, out IList dataList);
        
        Debug.LogFormat("集结全量刷新 " + dataList.Count);
        Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(serializedItem, contract);
        
        集结已创建 = true;
        集结发起人 = contract.OwnerName;
        集结剩余时间 = contract.Second;
        集结状态 = contract.Status;
        
        集结目的地.Clear();
        foreach (Dictionary<byte, object> serialized_a_Item in dataList)
        {
            var contract_a = new KingBattleMarchContract();
            Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(serialized_a_Item, contract_a);
            var item = new MarchItemViewModel(contract_a);
            集结目的地.Add(item);
        }
        
    }

    /// <summary>
    /// Clears the flag and the member list but leaves 集结剩余时间, 集结状态 and 集结发起人 at their last values
    /// until the next full refresh overwrites them.
    /// </summary>
    void On皇城争夺战_帮派集结_取消集结(EventData response)
    {
        Debug.LogFormat("集结取消了");
        集结已创建 = false;
        集结目的地.Clear();
    }

    /// <summary>
    /// Upserts into 集结目的地 by Id, the same as 集结行军队列_添加; neither lights a red dot.
    /// </summary>
    void On皇城争夺战_集结目的地_添加(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_集结目的地_添加");
        KingBattleMarchContract contract = new KingBattleMarchContract();
        Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var item = 集结目的地.FirstOrDefault(_ => _.Id == contract.Id);
        if (item == null)
        {
            item = new MarchItemViewModel(contract);
            集结目的地.Add(item);
        }
        else
        {
            item.Setup(contract);
        }
    }

    /// <summary>
    /// Removes by the Id at key 1; an unknown Id is ignored.
    /// </summary>
    void On皇城争夺战_集结目的地_删除(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_集结目的地_删除");
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        var item = 集结目的地.FirstOrDefault(_ => _.Id == id);
        if (item != null)
        {
            集结目的地.Remove(item);
        }
    }

    /// <summary>
    /// Targets the same list as the destination handlers, so an Id sent through both groups ends up
    /// as one row.
    /// </summary>
    void On皇城争夺战_集结行军队列_添加(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_集结行军队列_添加");
        KingBattleMarchContract contract = new KingBattleMarchContract();
        Hope.Common.Protocol.NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var item = 集结目的地.FirstOrDefault(_ => _.Id == contract.Id);
        if (item == null)
        {
            item = new MarchItemViewModel(contract);
            集结目的地.Add(item);
        }
        else
        {
            item.Setup(contract);
        }
    }

    /// <summary>
    /// Removal through this group also deletes from 集结目的地, since both groups share the list.
    /// </summary>
    void On皇城争夺战_集结行军队列_删除(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_集结行军队列_删除");
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        var item = 集结目的地.FirstOrDefault(_ => _.Id == id);
        if (item != null)
        {
            集结目的地.Remove(item);
        }
    }
}
