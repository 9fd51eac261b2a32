/*
 * Fills three bindable lists of brief formation reports: battle, collect and spy. Showing the view
 * or clicking a tab sends a report request for the current FormationAction. When the list event
 * arrives, key 1 picks which list to fill and key 2 holds the entries, which replace that list's
 * contents. Each entry gets a click command that asks the server for that report by id. A Town
 * event with key 3 true hides the view, and showing or hiding toggles dragging on 视图_攻城战_SLG.
 */
using System.Collections.Generic;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_SLG_战报列表 : BaseViewModel<视图_SLG_战报列表>
{
    /// <summary>
    /// A list event rebuilds one of these lists from scratch, leaving the other two as they were.
    /// </summary>
    public ObservableList<SLGBriefLogViewModel> 战斗报告 { get; set; } = new ObservableList<SLGBriefLogViewModel>();
    public ObservableList<SLGBriefLogViewModel> 采集报告 { get; set; } = new ObservableList<SLGBriefLogViewModel>();
    public ObservableList<SLGBriefLogViewModel> 侦查报告 { get; set; } = new ObservableList<SLGBriefLogViewModel>();

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.Town, OnSLG_城外信息);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_FormationReportList,OnSLG_战报_列表);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_FormationReportAppen,OnSLG_战报_增加);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_FormationReportRemove,OnSLG_战报_删除);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.Town, OnSLG_城外信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_FormationReportList,OnSLG_战报_列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_FormationReportAppen,OnSLG_战报_增加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_FormationReportRemove,OnSLG_战报_删除);
    }

    /// <summary>
    /// The append and remove handlers only log. List contents change only through the list event.
    /// </summary>
    private void OnSLG_战报_删除(ExitGames.Client.Photon.EventData response)
    {
        Debug.LogFormat("OnSLG_战报_删除");
    }

    private void OnSLG_战报_增加(ExitGames.Client.Photon.EventData response)
    {
        Debug.LogFormat("OnSLG_战报_增加");
    }

    private void OnSLG_战报_列表(ExitGames.Client.Photon.EventData response)
    {
        Debug.LogFormat("OnSLG_战报_列表");
        FormationAction action;
        // Key 1 is the report kind and key 2 is the list of serialized entries.
        GameUtils.TryReadDic(response.Parameters, 1,out action);
        System.Collections.IList list;
        GameUtils.TryReadDic(response.Parameters,2, out list);

        // A kind other than these three changes no list.
        if (action == FormationAction.Battle)
        {
            AddLog(战斗报告, list);
        }
        else if (action == FormationAction.Collect)
        {  
            AddLog(采集报告, list);
        }
        else if (action == FormationAction.Spy)
        {
            AddLog(侦查报告, list);
        }
    }


    /// <summary>
    /// Clears first so the list mirrors the latest response exactly. The foreach casts each element
    /// to Dictionary&lt;byte, object&gt;, so an element of another type throws
    /// InvalidCastException, and a null list throws NullReferenceException.
    /// </summary>
    private void AddLog(ObservableList<SLGBriefLogViewModel> vmList, System.Collections.IList dicList)
    {
        vmList.Clear();
        foreach (Dictionary<byte, object> dic in dicList)
        {
            SLGFormationLogInfo info = new SLGFormationLogInfo();
            NetworkDataContract<SLGFormationLogInfo>.Deserialize(dic, info);

            SLGBriefLogViewModel vm = new SLGBriefLogViewModel();
            vm.Id = info.Id;
            vm.Title = info.Title;
            vm.Content = info.Content;
            vm.Win = info.Win;
            vm.CreatedAt = info.CreatedAt;
            // vm is declared inside the loop, so each command captures its own row.
            vm.ClickCommand = new DelegateCommand(()=> OnClickDetailCommand(vm));
            vmList.Add(vm);
        }
    }

    /// <summary>
    /// Only the id is sent. The detail comes back as a separate server event.
    /// </summary>
    private void OnClickDetailCommand(SLGBriefLogViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_FormationReportById, vm.Id);
    }
    
    private void OnSLG_城外信息(ExitGames.Client.Photon.EventData response)
    {
        // Key 3 of the Town event is read as a flag; when true, this panel closes.
        bool isHide;
        GameUtils.TryReadDic(response.Parameters, 3, out isHide);

        if (isHide)
        {
            View.Hide();
        }
    }

    protected override void OnStart()
    {
        // Battle is the default tab before any click.
        FormationAction = FormationAction.Battle;
    }

    protected override void OnShowStart()
    {
        // Map dragging stays off while this panel is shown and is turned back on in OnHideStart.
        视图_攻城战_SLG.EnableDrag = false;
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_FormationReport,(byte)FormationAction);
    }

    protected override void OnShowFinished()
    {
    }

    protected override void OnHideStart()
    {
        视图_攻城战_SLG.EnableDrag = true;
    }

    protected override void OnHideFinished()
    {
    }

    /// <summary>
    /// Matches tabName to a FormationAction member name; for example, "Collect" selects Collect.
    /// Enum.TryParse also accepts numeric text. Any text that fails to parse falls back to Battle.
    /// The request is sent even if the tab did not change.
    /// </summary>
    public void ClickPageTab(string tabName)
    {
       if (System.Enum.TryParse(tabName, out FormationAction action))
        {
            FormationAction = action;
        }
        else
        {
            FormationAction = FormationAction.Battle;
        }
        
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_FormationReport,(byte)FormationAction);
    }

    private FormationAction _formationAction;

    public FormationAction FormationAction
    {
        get => _formationAction;
        set => SetProperty(ref _formationAction, value);
    }

    /// <summary>
    /// One row of a report list. AddLog fills Id, Title, Content, Win, CreatedAt and ClickCommand
    /// here; FormationAction and Lv are left at their defaults by AddLog.
    /// </summary>
    public class SLGBriefLogViewModel : BindableObject
    {
        /// <summary>
        /// A plain field, so changes to it are not announced to bindings.
        /// </summary>
        public ObjectId Id;
        private string _title;
        private string _content;
        private FormationAction _formationAction;
        private bool _win;
        private LandVector _lv;
        private System.DateTime _createdAt;
        private ICommand _clickCommand;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value, false);
        }

        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value, false);
        }

        public FormationAction FormationAction
        {
            get => _formationAction;
            set => SetProperty(ref _formationAction, value, false);
        }

        public bool Win
        {
            get => _win;
            set => SetProperty(ref _win, value, false);
        }

        public LandVector Lv
        {
            get => _lv;
            set => SetProperty(ref _lv, value, false);
        }

        public System.DateTime CreatedAt
        {
            get => _createdAt;
            set => SetProperty(ref _createdAt, value, false);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, false);
        }
    }
}
