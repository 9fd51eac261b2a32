/*
 * Shows the detail of one formation report. The detail event reads keys 1 through 6 of its
 * parameters. It turns key 1 into the brief header, keys 2 and 3 into the attacker and defender
 * sides, and key 6 into the battle id, copies these into three bound view models, then shows the
 * view. A non-empty battle id sets HasBattle and lets 观战战斗录像 request that battle and load the
 * siege scene node. Hiding on the Town event, the drag toggling and the tab requests follow
 * 视图_SLG_战报列表.
 */
using System.Collections.Generic;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_SLG_战报详情 : BaseViewModel<视图_SLG_战报详情>
{
    /// <summary>
    /// Created once and reused. Each detail event overwrites both sides through Setup.
    /// </summary>
    public SLGBattleLogViewModel AttackerVm { get;set; } = new SLGBattleLogViewModel();
    public SLGBattleLogViewModel DefenderVm { get;set; } = new SLGBattleLogViewModel();
    /// <summary>
    /// Reuses the list view's row type, but only Title, Lv, CreatedAt and Win are set here.
    /// </summary>
    public 视图_SLG_战报列表.SLGBriefLogViewModel BriefVm { get;set; } = new 视图_SLG_战报列表.SLGBriefLogViewModel();
    
    /// <summary>
    /// ObjectId.Empty stands for a report with no battle to replay.
    /// </summary>
    private ObjectId _battleId;
    private bool _hasBattle;
    private FormationAction _formationAction;

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.Town, OnSLG_城外信息);
        NetworkFactory.AddSubEventListener(SubEventCode.SLG_FormationReportDetail, OnSLG_战报_详情);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.Town, OnSLG_城外信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLG_FormationReportDetail, OnSLG_战报_详情);
    }

    private void OnSLG_战报_详情(ExitGames.Client.Photon.EventData response)
    {
        Debug.LogFormat("收到了战报详情");
        Dictionary<byte, object> brief;
        GameUtils.TryReadDic(response.Parameters, 1, out brief);

        Dictionary<byte, object> attacker;
        GameUtils.TryReadDic(response.Parameters, 2, out attacker);

        Dictionary<byte, object> defender;
        GameUtils.TryReadDic(response.Parameters, 3, out defender);

        System.Collections.IList soldierLevel;
        GameUtils.TryReadDic(response.Parameters, 4, out soldierLevel);
        
        
        System.Collections.IList other;
        GameUtils.TryReadDic(response.Parameters, 5, out other);
        
        ObjectId battleId;
        GameUtils.TryReadDic(response.Parameters, 6, out battleId);

        _battleId = battleId;
        // Drives the replay button's binding from the same check that 观战战斗录像 makes.
        HasBattle = _battleId != ObjectId.Empty;

        SLGFormationLogInfo briefInfo = new SLGFormationLogInfo();
        // brief, attacker and defender are each read straight into new info objects before any
        // view model changes.
        NetworkDataContract<SLGFormationLogInfo>.Deserialize(brief, briefInfo);

        SLGBattleLogItemInfo attackerInfo = new SLGBattleLogItemInfo();
        SLGBattleLogItemInfo defenderInfo = new SLGBattleLogItemInfo();
        NetworkDataContract<SLGBattleLogItemInfo>.Deserialize(attacker, attackerInfo);
        NetworkDataContract<SLGBattleLogItemInfo>.Deserialize(defender, defenderInfo);
       
        // Both sides are filled before Show so the view opens with complete data.
        AttackerVm.Setup(attackerInfo);
        DefenderVm.Setup(defenderInfo);

        BriefVm.Title = briefInfo.Title;
        BriefVm.Lv = briefInfo.LandVector;
        BriefVm.CreatedAt = briefInfo.CreatedAt;
        BriefVm.Win = briefInfo.Win;

        View.Show();
    }

    /// <summary>
    /// Does nothing without a battle id. Otherwise it sends the battle query first and then loads
    /// the "攻城战" node with "default".
    /// </summary>
    public void 观战战斗录像()
    {
        if (_battleId != ObjectId.Empty)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.Battle_前置查询, _battleId);
            GraphNodeLoader.LoadNode("攻城战","default");
        }
    }

    public bool HasBattle
    {
        get=> _hasBattle;
        set => SetProperty(ref _hasBattle,value);
    }

    private void OnSLG_城外信息(ExitGames.Client.Photon.EventData response)
    {
        bool isHide;
        GameUtils.TryReadDic(response.Parameters, 3, out isHide);

        if (isHide)
        {
            View.Hide();
        }
    }

    protected override void OnStart()
    {
        FormationAction = FormationAction.Battle;
    }

    /// <summary>
    /// Like the list view, showing this panel turns off map drag and sends a report request for the
    /// current FormationAction.
    /// </summary>
    protected override void OnShowStart()
    {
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
    /// Parses the tab name like the list view: a matching member name is used, and anything else
    /// falls back to Battle.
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

    public FormationAction FormationAction
    {
        get => _formationAction;
        set => SetProperty(ref _formationAction, value);
    }

    /// <summary>
    /// Statistics for one side of a battle.
    /// </summary>
    public class SLGBattleLogViewModel : BindableObject
    {
        /// <summary>
        /// A plain field, set by Setup without change notification.
        /// </summary>
        public ObjectId OwnerId;
        private int _playerAmount;
        private int _animalAmount;
        private int _soldierTotalAmount;
        private int _soldierEliminateAmount;
        private int _soldierLoseAmount;
        private int _soldierHurtAmount;
        private int _soldierAliveAmount;
        private int _getGrain;
        private int _getWood;
        private LandVector _lv;
        private string _ownerName;
        private string _factionShortName;


        /// <summary>
        /// Copies every field from the info object, so nothing from a previous report remains.
        /// </summary>
        public void Setup(SLGBattleLogItemInfo info)
        {
            OwnerId = info.OwnerId;
            PlayerAmount = info.PlayerAmount;
            AnimalAmount = info.AnimalAmount;
            SoldierTotalAmount = info.SoldierTotalAmount;
            SoldierEliminateAmount = info.SoldierEliminateAmount;
            SoldierLoseAmount = info.SoldierLoseAmount;
            SoldierHurtAmount = info.SoldierHurtAmount;
            SoldierAliveAmount = info.SoldierAliveAmount;
            GetGrain = info.GetGrain;
            GetWood = info.GetWood;
            Lv = info.LandVector;
            OwnerName = info.OwnerName;
            FactionShortName = info.FactionShortName;
        }

        public int PlayerAmount
        {
            get => _playerAmount;
            set => SetProperty(ref _playerAmount, value, false);
        }

        public int AnimalAmount
        {
            get => _animalAmount;
            set => SetProperty(ref _animalAmount, value, false);
        }

        public int SoldierTotalAmount
        {
            get => _soldierTotalAmount;
            set => SetProperty(ref _soldierTotalAmount, value, false);
        }

        public int SoldierEliminateAmount
        {
            get => _soldierEliminateAmount;
            set => SetProperty(ref _soldierEliminateAmount, value, false);
        }

        public int SoldierLoseAmount
        {
            get => _soldierLoseAmount;
            set => SetProperty(ref _soldierLoseAmount, value, false);
        }

        public int SoldierHurtAmount
        {
            get => _soldierHurtAmount;
            set => SetProperty(ref _soldierHurtAmount, value, false);
        }

        public int SoldierAliveAmount
        {
            get => _soldierAliveAmount;
            set => SetProperty(ref _soldierAliveAmount, value, false);
        }

        public int GetGrain
        {
            get => _getGrain;
            set => SetProperty(ref _getGrain, value, false);
        }

        public int GetWood
        {
            get => _getWood;
            set => SetProperty(ref _getWood, value, false);
        }

        public LandVector Lv
        {
            get => _lv;
            set => SetProperty(ref _lv, value, false);
        }

        public string OwnerName
        {
            get => _ownerName;
            set => SetProperty(ref _ownerName, value, false);
        }

        public string FactionShortName
        {
            get => _factionShortName;
            set => SetProperty(ref _factionShortName, value, false);
        }
    }
}
