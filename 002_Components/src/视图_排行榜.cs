/*
 * Drives a leaderboard screen: it holds one observable list per board plus shared summary fields
 * for the viewer's own standing, and fills them from server replies. Show or 点击排行榜按钮 sets
 * RankType, and OnClickRankType sends the matching request; the reply comes back through a
 * listener registered in OnEnable and removed in OnDisable. Each handler clears its list, reads
 * the entries from parameter 1 and the viewer's optional own entry from parameter 2, then
 * overwrites the summary fields, so those fields always show the most recently handled board. A
 * hero picker built in OnStart feeds ShowHeroRank, which requests the per-hero board for _heroId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_排行榜 : BaseViewModel<视图_排行榜>
{
	/// <summary>
	/// Member names double as button strings: 点击排行榜按钮 resolves them with Enum.TryParse, so renaming
	/// a member silently disconnects any caller passing the old name. OnClickRankType has a case
	/// for each of the eleven members, so only values outside the enum reach its throwing default.
	/// </summary>
	public enum RankTypeCode : byte
	{
        等级排行榜,
        武将战力榜,
        个人联赛榜,
        通天塔榜,
        帮战积分榜,
        玩家消费榜,
        官职排行榜,
        城堡等级榜,
        杀敌排行榜,
        帮派兵力榜,
        武将国服榜,
	}

	/// <summary>
	/// Display name of the hero whose board is requested; written only by SetActiveHero, together
	/// with _heroId.
	/// </summary>
	private string _heroName;

	public string HeroName
	{
		get { return _heroName; }
		set { SetProperty(ref _heroName, value); }
	}

	/// <summary>
	/// Set by 显示武将列表 and cleared by 关闭武将列表 and by SetActiveHero, so choosing a hero also closes the
	/// list.
	/// </summary>
	private bool _showAnimalMetaList = false;

	public bool ShowAnimalMetaList
	{
		get { return _showAnimalMetaList; }
		set { SetProperty(ref _showAnimalMetaList, value); }
	}

	/// <summary>
	/// Sent as the request parameter for the per-hero board, both in ShowHeroRank and in
	/// OnClickRankType.
	/// </summary>
	private short _heroId;

	/// <summary>
	/// Order matters: SetActiveHero runs first so the request at the end carries the new id. If the
	/// id is not in the meta table, SetActiveHero changes nothing and the previously selected
	/// hero's board is requested instead.
	/// </summary>
	public static void ShowHeroRank(short id)
    {
        BaseViewModel<视图_排行榜>.Instance.SetActiveHero(id);
        Show(RankTypeCode.武将国服榜);
        BaseViewModel<视图_排行榜>.Instance.关闭武将列表();
        NetworkFactory.SendOperationEvent(OperationEventCode.RankHeroCountry, BaseViewModel<视图_排行榜>.Instance._heroId);
	}

	private void SetActiveHero(short id)
	{
		// Linear search of the meta table; on a miss the method returns before touching any field,
		// so name, id and list visibility keep their old values.
		AnimalObject nAnimalObject = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p => p.Id == id);
		if (nAnimalObject == null)
		{
			return;
		}
		HeroName = nAnimalObject.AnimalName;
		_heroId = nAnimalObject.Id;
		ShowAnimalMetaList = false;
	}

	public void 显示武将列表()
	{
		ShowAnimalMetaList = true;
	}

	public void 关闭武将列表()
	{
		ShowAnimalMetaList = false;
	}


	/// <summary>
	/// Registers one handler per board reply; every registration must be mirrored in OnDisable, or
	/// a disabled view keeps receiving replies.
	/// </summary>
	private void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.PlayerLevelRankEvent, On排行榜_等级排行榜);
		NetworkFactory.AddSubEventListener(SubEventCode.AnimalPowerRankEvent, On排行榜_武将战力榜);
		NetworkFactory.AddSubEventListener(SubEventCode.HeroRankEvent, On排行榜_武将国服榜);
		NetworkFactory.AddSubEventListener(SubEventCode.LeagueScoreRankEvent, On排行榜_个人联赛榜);
		NetworkFactory.AddSubEventListener(SubEventCode.VipLevelRankEvent, On排行榜_VIP);
		NetworkFactory.AddSubEventListener(SubEventCode.TowerFloorRankEvent, On排行榜_通天塔排行榜);
		NetworkFactory.AddSubEventListener(SubEventCode.FactionScoreRankEvent, On排行榜_帮战积分榜);
		NetworkFactory.AddSubEventListener(SubEventCode.ConsumptionRankEvent, On排行榜_消费榜);
		NetworkFactory.AddSubEventListener(SubEventCode.SLGCastleRankEvent, On排行榜_SLG_城堡);
        NetworkFactory.AddSubEventListener(SubEventCode.SLGSoldierEliminateRankEvent, On排行榜_SLG_杀敌);
        NetworkFactory.AddSubEventListener(SubEventCode.SLGFactionSoldierRankEvent, On排行榜_帮派士兵排行);
	}

    /// <summary>
    /// Removes exactly the handlers added in OnEnable, matching each sub-event code with the same
    /// method.
    /// </summary>
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.PlayerLevelRankEvent, On排行榜_等级排行榜);
        NetworkFactory.RemoveSubEventListener(SubEventCode.AnimalPowerRankEvent, On排行榜_武将战力榜);
        NetworkFactory.RemoveSubEventListener(SubEventCode.HeroRankEvent, On排行榜_武将国服榜);
        NetworkFactory.RemoveSubEventListener(SubEventCode.LeagueScoreRankEvent, On排行榜_个人联赛榜);
        NetworkFactory.RemoveSubEventListener(SubEventCode.VipLevelRankEvent, On排行榜_VIP);
        NetworkFactory.RemoveSubEventListener(SubEventCode.TowerFloorRankEvent, On排行榜_通天塔排行榜);
        NetworkFactory.RemoveSubEventListener(SubEventCode.FactionScoreRankEvent, On排行榜_帮战积分榜);
        NetworkFactory.RemoveSubEventListener(SubEventCode.ConsumptionRankEvent, On排行榜_消费榜);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLGCastleRankEvent, On排行榜_SLG_城堡);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLGSoldierEliminateRankEvent, On排行榜_SLG_杀敌);
        NetworkFactory.RemoveSubEventListener(SubEventCode.SLGFactionSoldierRankEvent, On排行榜_帮派士兵排行);
    }

    /// <summary>
    /// Same shape as the other board handlers: parameter 1 holds the board as a list of byte-keyed
    /// dictionaries, parameter 2 holds the viewer's own entry only when the server includes it.
    /// Clearing first makes each reply replace the list instead of appending to it.
    /// </summary>
    private void On排行榜_帮派士兵排行(EventData response)
    {
        帮派士兵排行榜.Clear();
        GameUtils.TryReadDic(response.Parameters, 1, out IList nDataList);
        // Uses nDataList before the presence check the loop below relies on, so parameter 1 is
        // expected in every reply.
        Debug.LogFormat("-------------- 帮派士兵排行榜 " + nDataList.Count);
        // With no own entry the summary falls back to placeholder text, so stale values from
        // another board never remain.
        if (GameUtils.TryReadDic(response.Parameters, 2, out Dictionary<byte, object> nMyDic))
        {
            SLGFactionSoldierRankItem nMyData = new SLGFactionSoldierRankItem();
            NetworkDataContract<SLGFactionSoldierRankItem>.Deserialize(nMyDic, nMyData);
            // For this board the ranked value is the soldier amount.
            RankValue = nMyData.Amount.ToString();
            Rank = nMyData.Rank.ToString();
            FactionName = nMyData.FactionName;
            // This board has no hero column, so the hero slot shows a dash.
            AnimalName = "-";
            PlayerName = nMyData.PlayerName;
        }
        else
        {
            Rank = "-";
            RankValue = "未上榜";
            FactionName = "-";
            AnimalName = "-";
            PlayerName = "";
        }

        // Each entry gets a fresh item object; Rank stays an int on items, while the summary Rank
        // is a string so it can hold a dash.
        foreach (Dictionary<byte, object> nDic in nDataList)
        {
            SLGFactionSoldierRankItem nData = new SLGFactionSoldierRankItem();
            NetworkDataContract<SLGFactionSoldierRankItem>.Deserialize(nDic, nData);
            var nViewModel = new ItemViewModel
            {
                Rank = nData.Rank,
                PlayerName = nData.PlayerName,
                RankValue = nData.Amount.ToString(),
                FactionName = nData.FactionName
            };
            帮派士兵排行榜.Add(nViewModel);
        }
    }

    /// <summary>
    /// Same pattern as the faction-soldier handler, ranking by the entry's Amount.
    /// </summary>
    private void On排行榜_SLG_杀敌(EventData response)
    {
        杀敌排行榜.Clear();
        GameUtils.TryReadDic(response.Parameters, 1, out IList nDataList);
        Debug.LogFormat("-------------- 杀敌排行榜 " + nDataList.Count);
        if (GameUtils.TryReadDic(response.Parameters, 2, out Dictionary<byte, object> nMyDic))
        {
            SLGSoldierEliminateRankItem nMyData = new SLGSoldierEliminateRankItem();
            NetworkDataContract<SLGSoldierEliminateRankItem>.Deserialize(nMyDic, nMyData);
            // Amount is shown as text; the same field feeds the list rows below.
            RankValue = nMyData.Amount.ToString();
            Rank = nMyData.Rank.ToString();
            FactionName = nMyData.FactionName;
            AnimalName = "-";
            PlayerName = nMyData.PlayerName;
        }
        else
        {
            Rank = "-";
            RankValue = "未上榜";
            FactionName = "-";
            AnimalName = "-";
            PlayerName = "";
        }

        foreach (Dictionary<byte, object> nDic in nDataList)
        {
            SLGSoldierEliminateRankItem nData = new SLGSoldierEliminateRankItem();
            NetworkDataContract<SLGSoldierEliminateRankItem>.Deserialize(nDic, nData);
            var nViewModel = new ItemViewModel
            {
                Rank = nData.Rank,
                PlayerName = nData.PlayerName,
                RankValue = nData.Amount.ToString(),
                FactionName = nData.FactionName
            };
            杀敌排行榜.Add(nViewModel);
        }
    }

    /// <summary>
    /// Same pattern, ranking by castle Level instead of an amount.
    /// </summary>
    private void On排行榜_SLG_城堡(EventData response)
    {
        城堡等级榜.Clear();
        GameUtils.TryReadDic(response.Parameters, 1, out IList nDataList);
        Debug.LogFormat("-------------- 城堡等级榜 " + nDataList.Count);
        if (GameUtils.TryReadDic(response.Parameters, 2, out Dictionary<byte, object> nMyDic))
        {
            SLGCastleRankItem nMyData = new SLGCastleRankItem();
            NetworkDataContract<SLGCastleRankItem>.Deserialize(nMyDic, nMyData);
            // Level is the ranked value here, converted with ToString for both the summary and the
            // rows.
            RankValue = nMyData.Level.ToString();
            Rank = nMyData.Rank.ToString();
            FactionName = nMyData.FactionName;
            AnimalName = "-";
            PlayerName = nMyData.PlayerName;
        }
        else
        {
            Rank = "-";
            RankValue = "未上榜";
            FactionName = "-";
            AnimalName = "-";
            PlayerName = "";
        }

        foreach (Dictionary<byte, object> nDic in nDataList)
        {
            SLGCastleRankItem nData = new SLGCastleRankItem();
            NetworkDataContract<SLGCastleRankItem>.Deserialize(nDic, nData);
            var nViewModel = new ItemViewModel
            {
                Rank = nData.Rank,
                PlayerName = nData.PlayerName,
                RankValue = nData.Level.ToString(),
                FactionName = nData.FactionName
            };
            城堡等级榜.Add(nViewModel);
        }
    }

    /// <summary>
    /// Fills the rank-title board; the ranked value is a title name looked up from the VIP meta
    /// table by the entry's Level, not the raw number.
    /// </summary>
    private void On排行榜_VIP(EventData response)
    {
        官职排行榜.Clear();
        GameUtils.TryReadDic(response.Parameters, 1, out IList nDataList);
        Debug.LogFormat("-------------- On排行榜_VIP " + nDataList.Count);

        if (GameUtils.TryReadDic(response.Parameters, 2, out Dictionary<byte, object> nMyDic))
        {
            VipLevelRankItem nData = new VipLevelRankItem();
            NetworkDataContract<VipLevelRankItem>.Deserialize(nMyDic, nData);

            // A level with no matching meta row falls back to the same default title text used
            // when there is no own entry at all.
            var nVIPObject = MetaTable<VIPObject>.ItemList.FirstOrDefault(p => p.Id == nData.Level);
            if (nVIPObject == null)
            {
                RankValue = "布衣";
            }
            else
            {
                RankValue = nVIPObject.Name;
            }
            Rank = nData.Rank.ToString();
            FactionName = nData.FactionName;
            AnimalName = "-";
            PlayerName = nData.PlayerName;
        }
        else
        {
            Rank = "-";
            RankValue = "布衣";
            FactionName = "-";
            AnimalName = "-";
            PlayerName = "";
        }

        foreach (Dictionary<byte, object> nDic in nDataList)
        {
            VipLevelRankItem nData = new VipLevelRankItem();
            NetworkDataContract<VipLevelRankItem>.Deserialize(nDic, nData);

            // Entries whose level has no meta row are dropped, so the list can be shorter than the
            // reply and show rank gaps: ranks 1, 2, 3 where rank 2's level is missing display as 1
            // and 3.
            var nVIPObject = MetaTable<VIPObject>.ItemList.FirstOrDefault(p => p.Id == nData.Level);
            if (nVIPObject != null)
            {
                var nViewModel = new ItemViewModel {Rank = nData.Rank, PlayerName = nData.PlayerName, RankValue = nVIPObject.Name, FactionName = nData.FactionName};
                官职排行榜.Add(nViewModel);
            }
        }


    }

    /// <summary>
    /// Faction score board; rows carry only rank, score and faction name, so their PlayerName and
    /// AnimalName remain null.
    /// </summary>
    private void On排行榜_帮战积分榜(EventData response)
    {
        帮战积分榜.Clear();
        GameUtils.TryReadDic(response.Parameters, 1, out IList nDataList);

        if (GameUtils.TryReadDic(response.Parameters, 2, out Dictionary<byte, object> nMyDic))
        {
            FactionScoreRankItem nMyData = new FactionScoreRankItem();
            NetworkDataContract<FactionScoreRankItem>.Deserialize(nMyDic, nMyData);
            Rank = nMyData.Rank.ToString();
            RankValue = nMyData.Score.ToString();
            FactionName = nMyData.FactionName;
            AnimalName = "-";
            // The own row has no player here, so a dash is shown; the no-entry branch below uses
            // an empty string instead.
            PlayerName = "-";
        }
        else
        {
            Rank = "-";
            RankValue = "-";
            FactionName = "-";
            AnimalName = "-";
            PlayerName = "";
        }

        foreach (Dictionary<byte, object> nDic in nDataList)
        {
            FactionScoreRankItem nData = new FactionScoreRankItem();
            NetworkDataContract<FactionScoreRankItem>.Deserialize(nDic, nData);
            var nViewModel = new ItemViewModel { Rank = nData.Rank, RankValue = nData.Score.ToString(), FactionName = nData.FactionName };
            帮战积分榜.Add(nViewModel);

        }
    }

    /// <summary>
    /// Tower board, ranking by the highest Floor reached.
    /// </summary>
    private void On排行榜_通天塔排行榜(EventData response)
    {
        通天塔榜.Clear();
        GameUtils.TryReadDic(response.Parameters, 1, out IList nDataList);
        if (GameUtils.TryReadDic(response.Parameters, 2, out Dictionary<byte, object> nMyDic))
        {
            TowerFloorRankItem nMyData = new TowerFloorRankItem();
            NetworkDataContract<TowerFloorRankItem>.Deserialize(nMyDic, nMyData);
            Rank = nMyData.Rank.ToString();
            RankValue = nMyData.Floor.ToString();
            FactionName = nMyData.FactionName;
            AnimalName = "-";
            PlayerName = nMyData.PlayerName;
        }
        else
        {
            Rank = "-";
            RankValue = "-";
            FactionName = "-";
            AnimalName = "-";
            PlayerName = "";
        }

        foreach (Dictionary<byte, object> nDic in nDataList)
        {
            TowerFloorRankItem nData = new TowerFloorRankItem();
            NetworkDataContract<TowerFloorRankItem>.Deserialize(nDic, nData);
            var nViewModel = new ItemViewModel { Rank = nData.Rank, PlayerName = nData.PlayerName, RankValue = nData.Floor.ToString(), FactionName = nData.FactionName };
            通天塔榜.Add(nViewModel);
        }
    }

    /// <summary>
    /// League board, ranking by LeagueScore.
    /// </summary>
    private void On排行榜_个人联赛榜(EventData response)
    {
        个人联赛榜.Clear();
        GameUtils.TryReadDic(response.Parameters, 1, out IList nDataList);
        if (GameUtils.TryReadDic(response.Parameters, 2, out Dictionary<byte, object> nMyDic))
        {
            LeagueScoreRankItem nMyData = new LeagueScoreRankItem();
            NetworkDataContract<LeagueScoreRankItem>.Deserialize(nMyDic, nMyData);
            Rank = nMyData.Rank.ToString();
            RankValue = nMyData.LeagueScore.ToString();
            FactionName = nMyData.FactionName;
            AnimalName = "-";
            PlayerName = nMyData.PlayerName;
        }
        else
        {
            Rank = "-";
            RankValue = "-";
            FactionName = "-";
            AnimalName = "-";
            PlayerName = "";
        }

        foreach (Dictionary<byte, object> nDic in nDataList)
        {
            LeagueScoreRankItem nData = new LeagueScoreRankItem();
            NetworkDataContract<LeagueScoreRankItem>.Deserialize(nDic, nData);
            var nViewModel = new ItemViewModel { Rank = nData.Rank, PlayerName = nData.PlayerName, RankValue = nData.LeagueScore.ToString(), FactionName = nData.FactionName };
            个人联赛榜.Add(nViewModel);
        }
    }

    /// <summary>
    /// The consumption reply is subscribed but nothing is read from it, so neither a list nor the
    /// summary fields change and the screen keeps the previous board's summary.
    /// </summary>
    private void On排行榜_消费榜(EventData response)
    {

    }

    /// <summary>
    /// Hero power board; rows fill AnimalName instead of FactionName, and the own row shows a dash
    /// for faction.
    /// </summary>
    private void On排行榜_武将战力榜(EventData response)
    {
        武将战力榜.Clear();
        GameUtils.TryReadDic(response.Parameters, 1, out IList nDataList);
        if (GameUtils.TryReadDic(response.Parameters, 2, out Dictionary<byte, object> nMyDic))
        {
            AnimalPowerRankItem nMyData = new AnimalPowerRankItem();
            NetworkDataContract<AnimalPowerRankItem>.Deserialize(nMyDic, nMyData);
            Rank = nMyData.Rank.ToString();
            RankValue = nMyData.AnimalPower.ToString();
            FactionName = "-";
            AnimalName = nMyData.AnimalName;
            PlayerName = nMyData.PlayerName;
        }
        else
        {
            Rank = "-";
            RankValue = "-";
            FactionName = "-";
            AnimalName = "-";
            PlayerName = "";
        }

        foreach (Dictionary<byte, object> nDic in nDataList)
        {
            AnimalPowerRankItem nData = new AnimalPowerRankItem();
            NetworkDataContract<AnimalPowerRankItem>.Deserialize(nDic, nData);
            var nViewModel = new ItemViewModel { Rank = nData.Rank, PlayerName = nData.PlayerName, RankValue = nData.AnimalPower.ToString(), AnimalName = nData.AnimalName };
            武将战力榜.Add(nViewModel);
        }
    }

    /// <summary>
    /// One row of any board. Each handler sets Rank, PlayerName and RankValue plus either
    /// FactionName or AnimalName depending on the board; RankValue is a string so boards can show
    /// numbers, titles or composite text.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        private int _rank;

        public int Rank
        {
            get { return _rank; }
            set { SetProperty(ref _rank, value); }
        }

        private string _animalName;

        public string AnimalName
        {
            get { return _animalName; }
            set { SetProperty(ref _animalName, value); }
        }

        private string _rankValue;

        public string RankValue
        {
            get { return _rankValue; }
            set { SetProperty(ref _rankValue, value); }
        }

        private int _totalCost;

        public int TotalCost
        {
            get { return _totalCost; }
            set { SetProperty(ref _totalCost, value); }
        }

        private string _playerName;

        public string PlayerName
        {
            get { return _playerName; }
            set { SetProperty(ref _playerName, value); }
        }

        private CountryTypeCode _country;

        public CountryTypeCode Country
        {
            get { return _country; }
            set { SetProperty(ref _country, value); }
        }

        private int _level;

        public int Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value); }
        }

        private int _totalAmount;

        public int TotalAmount
        {
            get { return _totalAmount; }
            set { SetProperty(ref _totalAmount, value); }
        }

        private string _factionName;

        public string FactionName
        {
            get { return _factionName; }
            set { SetProperty(ref _factionName, value); }
        }

        private string _lordName;

        public string LordName
        {
            get { return _lordName; }
            set { SetProperty(ref _lordName, value); }
        }

    }

    /// <summary>
    /// Per-hero board for _heroId, ranking by AnimalScore; like the power board it uses the hero
    /// column rather than the faction column.
    /// </summary>
    private void On排行榜_武将国服榜(EventData response)
    {
        武将国服榜.Clear();
        GameUtils.TryReadDic(response.Parameters, 1, out IList nDataList);
        if (GameUtils.TryReadDic(response.Parameters, 2, out Dictionary<byte, object> nMyDic))
        {
            HeroRankItem nMyData = new HeroRankItem();
            NetworkDataContract<HeroRankItem>.Deserialize(nMyDic, nMyData);
            Rank = nMyData.Rank.ToString();
            RankValue = nMyData.AnimalScore.ToString();
            FactionName = "-";
            AnimalName = nMyData.AnimalName;
            PlayerName = nMyData.PlayerName;
        }
        else
        {
            Rank = "-";
            RankValue = "-";
            FactionName = "-";
            AnimalName = "-";
            PlayerName = "";
        }

        foreach (Dictionary<byte, object> nDic in nDataList)
        {
            HeroRankItem nData = new HeroRankItem();
            NetworkDataContract<HeroRankItem>.Deserialize(nDic, nData);
            var nViewModel = new ItemViewModel { Rank = nData.Rank, PlayerName = nData.PlayerName, RankValue = nData.AnimalScore.ToString(), AnimalName = nData.AnimalName };
            武将国服榜.Add(nViewModel);
        }
    }

    /// <summary>
    /// Level board. The list and the summary format the value differently: a row with Stage 2 and
    /// PlayerLevel 85 shows "2转85", while the viewer's own summary shows only "85".
    /// </summary>
    void On排行榜_等级排行榜(EventData response)
	{
		等级排行榜.Clear();
		GameUtils.TryReadDic(response.Parameters, 1, out IList nDataList);
		GameLog.Info("等级排行榜。。。。。。" + nDataList.Count);

        if (GameUtils.TryReadDic(response.Parameters, 2, out Dictionary<byte, object> nMyDic))
        {
            PlayerLevelRankItem nMyData = new PlayerLevelRankItem();
            NetworkDataContract<PlayerLevelRankItem>.Deserialize(nMyDic, nMyData);
            Rank = nMyData.Rank.ToString();
            RankValue = nMyData.PlayerLevel.ToString();
            FactionName = nMyData.FactionName;
            AnimalName = "-";
            PlayerName = nMyData.PlayerName;
        }
        else
        {
            Rank = "-";
            RankValue = "-";
            FactionName = "-";
            AnimalName = "-";
            PlayerName = "";
        }

        foreach (Dictionary<byte, object> nDic in nDataList)
		{
            
			PlayerLevelRankItem nData = new PlayerLevelRankItem();
			NetworkDataContract<PlayerLevelRankItem>.Deserialize(nDic, nData);
			// Stage and PlayerLevel are joined by string concatenation, so both numbers appear
			// even when Stage is 0, giving "0转85".
			var nViewModel = new ItemViewModel { Rank = nData.Rank, PlayerName = nData.PlayerName, RankValue = nData.Stage + "转" + nData.PlayerLevel, FactionName = nData.FactionName };
			等级排行榜.Add(nViewModel);
		}
	}

	/// <summary>
	/// Sets RankType before sending so the bound view switches to the target board right away; the
	/// list fills later, when the matching sub-event handler runs.
	/// </summary>
	private void OnClickRankType(RankTypeCode rankTypeCode)
	{
		RankType = rankTypeCode;
		switch (RankType)
		{
            case RankTypeCode.个人联赛榜:
                NetworkFactory.SendOperationEvent(OperationEventCode.LeagueScoreRank);
                break;
            case RankTypeCode.通天塔榜:
                NetworkFactory.SendOperationEvent(OperationEventCode.TowerFloorRank);
                break;
            case RankTypeCode.帮战积分榜:
                NetworkFactory.SendOperationEvent(OperationEventCode.FactionScoreRank);
                break;
            case RankTypeCode.等级排行榜:
                NetworkFactory.SendOperationEvent(OperationEventCode.PlayerLevelRank);
                break;
            case RankTypeCode.武将战力榜:
                NetworkFactory.SendOperationEvent(OperationEventCode.AnimalPowerRank);
                break;
            case RankTypeCode.玩家消费榜:
                NetworkFactory.SendOperationEvent(OperationEventCode.ConsumptionRank);
                break;
            case RankTypeCode.官职排行榜:
                NetworkFactory.SendOperationEvent(OperationEventCode.VipLevelRank);
                break;
            case RankTypeCode.城堡等级榜:
                NetworkFactory.SendOperationEvent(OperationEventCode.SLGCastleRank);
                break;
            case RankTypeCode.杀敌排行榜:
                NetworkFactory.SendOperationEvent(OperationEventCode.SLGSoldierEliminateRank);
                break;
            case RankTypeCode.帮派兵力榜:
                NetworkFactory.SendOperationEvent(OperationEventCode.SLGFactionSoldierRank);
                break;
            case RankTypeCode.武将国服榜:
                // Only the per-hero board sends a parameter; all other requests go out without
                // one.
                NetworkFactory.SendOperationEvent(OperationEventCode.RankHeroCountry, _heroId);
                break;            
			// Reached only by a value outside the named members, for example a numeric string
			// accepted by 点击排行榜按钮; RankType has already been set to that value when the exception
			// is thrown.
			default:
				throw new ArgumentOutOfRangeException();
		}

        Debug.LogFormat("rank type change to " + RankType);
    }

	/// <summary>
	/// Stores the board on the singleton before loading the screen, so when OnShowStart re-sends
	/// the request for RankType it asks for this board rather than the last one.
	/// </summary>
	public static void Show(RankTypeCode rankTypeCode)
	{
		BaseViewModel<视图_排行榜>.Instance.RankType = rankTypeCode;
        GraphNodeLoader.LoadNodeNoReset("其他", "排行榜");
	}


	/// <summary>
	/// Summary fields describe the viewer's own standing on whichever board last replied; each
	/// handler writes all five together, always in the same pairs of placeholders when no own entry
	/// came back.
	/// </summary>
	private string _rank;

	public string Rank
	{
		get { return _rank; }
		set { SetProperty(ref _rank, value); }
	}

	private string _rankValue;

	public string RankValue
	{
		get { return _rankValue; }
		set { SetProperty(ref _rankValue, value); }
	}

	private string _factionName;

	public string FactionName
	{
		get { return _factionName; }
		set { SetProperty(ref _factionName, value); }
	}

	private string _playerName;

	public string PlayerName
	{
		get { return _playerName; }
		set { SetProperty(ref _playerName, value); }
	}

	private string _animalName;

	public string AnimalName
	{
		get { return _animalName; }
		set { SetProperty(ref _animalName, value); }
	}

	/// <summary>
	/// Current board selection; written by Show, OnClickRankType and OnStart, and read by
	/// OnShowStart to pick the request.
	/// </summary>
	private RankTypeCode _rankType;

	public RankTypeCode RankType
	{
		get { return _rankType; }
		set { SetProperty(ref _rankType, value); }
	}

	/// <summary>
	/// Hero picker entries, rebuilt in OnStart from enabled meta rows.
	/// </summary>
	public ObservableList<AnimalItemViewModel> AnimalList { get; set; } = new ObservableList<AnimalItemViewModel>();
	/// <summary>
	/// One list per board; each is cleared and refilled only by its own handler. The consumption
	/// board has no list.
	/// </summary>
	public ObservableList<ItemViewModel> 等级排行榜 { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 武将战力榜 { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 武将国服榜 { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 个人联赛榜 { get; set; } = new ObservableList<ItemViewModel>();
	public ObservableList<ItemViewModel> 帮战积分榜 { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 通天塔榜 { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 官职排行榜 { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 城堡等级榜 { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 杀敌排行榜 { get; set; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 帮派士兵排行榜 { get; set; } = new ObservableList<ItemViewModel>();


    /// <summary>
    /// Picks a default hero and the level board, then rebuilds the picker. If no meta row has id
    /// 24, SetActiveHero returns early and _heroId keeps its previous value, which is 0 on first
    /// start.
    /// </summary>
    protected override void OnStart()
	{
        BaseViewModel<视图_排行榜>.Instance.SetActiveHero(24);
		RankType = RankTypeCode.等级排行榜;
		// Clearing first keeps a second OnStart from duplicating entries.
		AnimalList.Clear();
		var animals = MetaTable<AnimalObject>.ItemList.Where(p => p.Enable).ToList();
		foreach (AnimalObject animal in animals)
		{
			var vm = new AnimalItemViewModel(animal);
			// vm is declared inside the loop, so each lambda captures its own item and a click
			// requests that item's hero.
			vm.ClickCommand = new DelegateCommand(() => { OnClickAnimalMeta(vm); });
			AnimalList.Add(vm);
		}

		
	}

	/// <summary>
	/// Routes a picker click through ShowHeroRank, which selects the hero, switches to the per-hero
	/// board, closes the list and sends the request.
	/// </summary>
	void OnClickAnimalMeta(AnimalItemViewModel vm)
	{
		ShowHeroRank(vm.Id);
	}

	/// <summary>
	/// Re-sends the request for the current board on every show, so an open screen always asks for
	/// fresh data rather than reusing old lists.
	/// </summary>
	protected override void OnShowStart()
	{
		OnClickRankType(RankType);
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
	/// Enum.TryParse is case-sensitive here and also accepts numeric strings: "3" selects 通天塔榜 (the
	/// fourth member), while "20" parses to a value with no member and makes OnClickRankType throw.
	/// Strings that match nothing are ignored.
	/// </summary>
	public void 点击排行榜按钮(string rankName)
	{
		if (Enum.TryParse(rankName, out RankTypeCode rankTypeCode))
		{
			OnClickRankType(rankTypeCode);
		}
	}

	/// <summary>
	/// Picker entry for one hero. Id is a plain field, not a bound property, because only the click
	/// path reads it.
	/// </summary>
	public class AnimalItemViewModel : BindableObject
	{
		public short Id;

		private ICommand _clickCommand;

		public ICommand ClickCommand
		{
			get { return _clickCommand; }
			set { this.SetProperty(ref _clickCommand, value); }
		}

		private string _animalName;

		public string AnimalName
		{
			get { return _animalName; }
			set { this.SetProperty(ref _animalName, value); }
		}

		private string _sprite;

		public string Sprite
		{
			get { return _sprite; }
			set { this.SetProperty(ref _sprite, value); }
		}

		/// <summary>
		/// Copies the meta row's id, icon prefab name and hero name; the item keeps no reference to
		/// the meta row itself.
		/// </summary>
		public AnimalItemViewModel(AnimalObject meta)
		{
			Id = meta.Id;
			var nPrefabModel = meta.PrefabModel;
			this.Sprite = nPrefabModel.IconPrefab;
			this.AnimalName = meta.AnimalName;
		}
	}
}
