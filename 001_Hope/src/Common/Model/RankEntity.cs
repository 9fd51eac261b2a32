using Hope.Common.Header;
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Hope.Common.Model
{
    /// <summary>
    /// 角色等级排名对象
    /// </summary>
    public class PlayerLevelRankItem
    {
        /// <summary>
        /// 角色Id
        /// </summary>
        public ObjectId Id;
        /// <summary>
        /// 排名
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public byte Rank { get; set; }
        /// <summary>
        /// 角色名
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public string PlayerName { get; set; }
        /// <summary>
        /// 国家名
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public string FactionName { get; set; }
        /// <summary>
        /// 角色等级
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public byte PlayerLevel { get; set; }
        /// <summary>
        /// 角色的阶级
        /// </summary>
        [NetworkDataMember(Code = 5)]
        public byte Stage { get; set; }
    }

    /// <summary>
    /// 动物最强的战力的值
    /// </summary>
    public class AnimalPowerRankItem
    {
        /// <summary>
        /// 角色Id
        /// </summary>
        public ObjectId PlayerId;
        /// <summary>
        /// 排名
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public byte Rank { get; set; }
        /// <summary>
        /// 角色名
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public string PlayerName { get; set; }
        /// <summary>
        /// 但是是包含星级和等级（阶级）的名字
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public string AnimalName { get; set; }
        /// <summary>
        /// 单只动物的战力
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public int AnimalPower { get; set; }
    }
    /// <summary>
    /// 动物排名对象
    /// </summary>
    public class HeroRankItem
    {
        /// <summary>
        /// 角色Id
        /// </summary>
        public ObjectId PlayerId;
        /// <summary>
        /// 排名
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public byte Rank { get; set; }
        /// <summary>
        /// 角色名
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public string PlayerName { get; set; }
        /// <summary>
        /// 动物名
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public string AnimalName { get; set; }
        /// <summary>
        /// 单只动物的天梯分 
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public int AnimalScore { get; set; }
    }
    /// <summary>
    /// 大王战国家排名对象
    /// </summary>
    public class KingRankItem
    {
        /// <summary>
        /// 所在国家Id
        /// </summary>
        public ObjectId FactionId;
        /// <summary>
        /// 排名
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public byte Rank { get; set; }
        /// <summary>
        /// 持续时长
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public int Second { get; set; }
        /// <summary>
        /// 国家名
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public string FactionName { get; set; }
        /// <summary>
        /// 是否第一名
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public bool Active { get; set; }
    }
    /// <summary>
    /// 国战国家排名对象
    /// </summary>
    public class FactionScoreRankItem
    {
        /// <summary>
        /// 国家Id
        /// </summary>
        public ObjectId FactionId;
        /// <summary>
        /// 排名
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public byte Rank { get; set; }
        /// <summary>
        /// 国家名
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public string FactionName { get; set; }
        /// <summary>
        /// 国战总分
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public int Score { get; set; }
    }
    /// <summary>
    /// 试炼塔排名对象
    /// </summary>
    public class TowerFloorRankItem
    {
        /// <summary>
        /// 角色Id
        /// </summary>
        public ObjectId Id;
        /// <summary>
        /// 排名
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public byte Rank { get; set; }
        /// <summary>
        /// 角色名
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public string PlayerName { get; set; }
        /// <summary>
        /// 国家名
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public string FactionName { get; set; }
        /// <summary>
        /// 角色的通关层数
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public byte Floor { get; set; }
    }
    /// <summary>
    /// 个人战积分对象
    /// </summary>
    public class LeagueScoreRankItem
    {
        /// <summary>
        /// 角色Id
        /// </summary>
        public ObjectId Id;
        /// <summary>
        /// 排名
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public byte Rank { get; set; }
        /// <summary>
        /// 角色名
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public string PlayerName { get; set; }
        /// <summary>
        /// 国家名
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public string FactionName { get; set; }
        /// <summary>
        /// 个人战积分
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public int LeagueScore { get; set; }
    }
    /// <summary>
    /// 角色VIP排名对象
    /// </summary>
    public class VipLevelRankItem
    {
        /// <summary>
        /// 角色Id
        /// </summary>
        public ObjectId Id;
        /// <summary>
        /// 排名
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public byte Rank { get; set; }
        /// <summary>
        /// 角色名
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public string PlayerName { get; set; }
        /// <summary>
        /// 国家名
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public string FactionName { get; set; }
        /// <summary>
        /// vip等级
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public byte Level { get; set; }
    }

    /// <summary>
    /// slg城主级别排名对象
    /// </summary>
    public class SLGCastleRankItem
    {
        /// <summary>
        /// 角色Id
        /// </summary>
        public ObjectId Id;
        /// <summary>
        /// 排名
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public byte Rank { get; set; }
        /// <summary>
        /// 角色名
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public string PlayerName { get; set; }
        /// <summary>
        /// 国家名
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public string FactionName { get; set; }
        /// <summary>
        /// 城主级别
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public byte Level { get; set; }
    }

    /// <summary>
    /// slg兵力消灭数排名对象
    /// </summary>
    public class SLGSoldierEliminateRankItem
    {
        /// <summary>
        /// 角色Id
        /// </summary>
        public ObjectId Id;
        /// <summary>
        /// 排名
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public byte Rank { get; set; }
        /// <summary>
        /// 角色名
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public string PlayerName { get; set; }
        /// <summary>
        /// 国家名
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public string FactionName { get; set; }
        /// <summary>
        /// 兵力消灭数
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public int Amount { get; set; }
    }
}
