/*
 * Lists players applying to join the faction and lets the user accept, reject or select each one.
 * Showing the view sends an apply-list request. The list sub-event, handled only while the
 * component is enabled, replaces all rows with new item models. Accept and reject both send the
 * same guest-book operation with the applicant's ObjectId and a true or false flag. Clicking a row
 * keeps at most one row selected. FactionSetting opens the faction settings view.
 */
using System;
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Collections.Generic;
using System.Collections;
using ExitGames.Client.Photon;
using System.Globalization;
using UnityEngine;

public class 视图_帮派申请列表 : BaseViewModel<视图_帮派申请列表>
{
    /// <summary>
    /// Replaced wholesale each time an apply-list sub-event arrives.
    /// </summary>
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    protected override void OnStart()
    {
        
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable using the same handler, so list events are ignored
        // while the component is disabled.
        NetworkFactory.AddSubEventListener(SubEventCode.BelongFaction_ApplyList,帮派_申请列表);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.BelongFaction_ApplyList,帮派_申请列表);
    }    

    /// <summary>
    /// Converts each dictionary in the ParameterCode.List entry into a row and wires its three
    /// commands to the handlers below.
    /// </summary>
    void 帮派_申请列表(EventData response)
    {        
        IList memberList;
        GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.List, out memberList);

        Debug.LogFormat("帮派_申请列表 member count is "+memberList.Count);

        // Clearing first keeps one row per applicant in the latest reply instead of accumulating
        // rows across replies.
        ViewModelList.Clear();
        // The foreach casts every element to Dictionary<byte,object>, so each list element must
        // have exactly that type.
        foreach(Dictionary<byte,object> vv in memberList){
            ObjectId playerId;
            // Key 0 is the applicant id, read directly rather than through FactionCandidateCode.
            GameUtils.TryReadDic(vv, 0, out playerId);
            string memberName;
            GameUtils.TryReadDic(vv,  (byte)Hope.Common.Model.FactionCandidateCode.PlayerName, out memberName);          
            RaceTypeCode race;
            GameUtils.TryReadDic(vv,  (byte)Hope.Common.Model.FactionCandidateCode.PlayerRace, out race);          
            byte level;
            GameUtils.TryReadDic(vv,  (byte)Hope.Common.Model.FactionCandidateCode.PlayerLevel, out level);
            DateTime lastActiveTime;
            // LastActiveTime is filled from the CreatedAt field. It is formatted with the
            // invariant culture so the text does not vary with the device locale.
            GameUtils.TryReadDic(vv,  (byte)Hope.Common.Model.FactionCandidateCode.CreatedAt, out lastActiveTime);
            var vm = new ItemViewModel(playerId)
            {
                MemberName = memberName,
                Level = level,
                Race = race,
                LastActiveTime = lastActiveTime.ToString(CultureInfo.InvariantCulture)
            };            
            // Each lambda captures this iteration's vm, so the buttons on a row act on that row
            // only.
            vm.ClickCommand = new DelegateCommand(()=>{
                OnClickMember(vm);
            });
            vm.AcceptCommand = new DelegateCommand(()=>{
                OnAccept(vm);
            });
            vm.RejectCommand = new DelegateCommand(()=>{
                OnReject(vm);
            });
            ViewModelList.Add(vm);
        }
    }

    /// <summary>
    /// Same operation as OnAccept; only the second element differs, false here. The row stays in
    /// the list until the next apply-list event rebuilds it.
    /// </summary>
    void OnReject(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Faction_GestBook,new object[]{
            vm.Id,
            false
        });
    }

    /// <summary>
    /// Sends the applicant ObjectId with true to accept.
    /// </summary>
    void OnAccept(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Faction_GestBook,new object[]{
            vm.Id,
            true            
        });
    }    

    /// <summary>
    /// Single-selection toggle. With row A selected, clicking B clears every row and selects B;
    /// clicking B again only deselects it, leaving nothing selected.
    /// </summary>
    void OnClickMember(ItemViewModel vm){
        if(vm.Selected)
        {
            vm.Selected = false;
            return;
        }    
        foreach (var vvm in ViewModelList)
        {
            vvm.Selected = false;
        }
        vm.Selected = true;
    }

    public void FactionSetting()
    {
        视图_帮派_帮派设置.Show();
    }

    /// <summary>
    /// Requests the list each time the view starts showing, so reopening it refreshes the
    /// applicants.
    /// </summary>
    protected override void OnShowStart()
    {        
        NetworkFactory.SendOperationEvent(OperationEventCode.BelongFaction_ApplyList);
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

    void OnFactionMemberList(OperationResponse response)
    {
        
    }
    
    /// <summary>
    /// One applicant row. Id is a plain field, not a bound property, because it is only sent back
    /// in operations.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public MongoDB.Bson.ObjectId Id;
        public string MemberName
        {
            get => _memberName;
            set => SetProperty(ref _memberName, value,false);
        }

        public byte Level
        {
            get => _level;
            set => SetProperty(ref _level, value,false);
        }

        public RaceTypeCode Race
        {
            get => _race;
            set => SetProperty(ref _race, value,false);
        }

        public string LastActiveTime
        {
            get => _lastActiveTime;
            set => SetProperty(ref _lastActiveTime, value,false);
        }

        /// <summary>
        /// Changed only by OnClickMember.
        /// </summary>
        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value,false);
        }

        bool _selected;
        public ItemViewModel(ObjectId id)
        {
            Id = id;
        }
        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value,false);
        }
        
        public ICommand AcceptCommand
        {
            get => _acceptCommand;
            set => SetProperty(ref _acceptCommand, value,false);
        }

        public ICommand RejectCommand
        {
            get => _rejectCommand;
            set => SetProperty(ref _rejectCommand, value,false);
        }
        string _memberName;
        byte _level;
        RaceTypeCode _race;
        string _lastActiveTime;
        ICommand _clickCommand;
        ICommand _acceptCommand;
        ICommand _rejectCommand;
    }

}
