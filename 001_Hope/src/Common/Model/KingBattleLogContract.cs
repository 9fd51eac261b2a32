using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;

namespace Hope.Common.Model
{
    /// <summary>
    /// 大王战战况
    /// </summary>
    public class KingBattleLogContract
    {
        /// <summary>
        /// 战斗Id
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public ObjectId BattleId { get; set; }
        /// <summary>
        /// 蓝方国家名
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public string BlueFactionName { get; set; }
        /// <summary>
        /// 红方国家名
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public string RedFactionName { get; set; }
        /// <summary>
        /// 蓝方荣耀玩家派出的动物总数
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public int BlueAllAnimalAmount { get; set; }
        /// <summary>
        /// 红方荣耀玩家派出的动物总数
        /// </summary>
        [NetworkDataMember(Code = 5)]
        public int RedAllAnimalAmount { get; set; }
        /// <summary>
        /// 蓝方荣耀玩家派出动物的总战力
        /// </summary>
        [NetworkDataMember(Code = 6)]
        public int BlueAllPower { get; set; }
        /// <summary>
        /// 红方荣耀玩家派出动物的总战力
        /// </summary>
        [NetworkDataMember(Code = 7)]
        public int RedAllPower { get; set; }
        /// <summary>
        /// 蓝方死亡动物的数量
        /// </summary>
        [NetworkDataMember(Code = 8)]
        public int BlueLoseAnimalAmount { get; set; }
        /// <summary>
        /// 红方死亡动物的数量
        /// </summary>
        [NetworkDataMember(Code = 9)]
        public int RedLoseAnimalAmount { get; set; }
        /// <summary>
        /// 蓝方死亡动物的战力
        /// </summary>
        [NetworkDataMember(Code = 10)]
        public int BlueLosePower { get; set; }
        /// <summary>
        /// 红方死亡动物的战力
        /// </summary>
        [NetworkDataMember(Code = 11)]
        public int RedLosePower { get; set; }
        /// <summary>
        /// 是否红方获胜
        /// </summary>
        [NetworkDataMember(Code = 12)]
        public bool RedWin { get; set; }
        /// <summary>
        /// 战况生成时间
        /// </summary>
        [NetworkDataMember(Code = 13), BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt { get; set; } = DateTime.Now;
    }

    /// <summary>
    /// 大王战战况实体
    /// </summary>
    public class KingBattleLogEntity : Header.EntityBase
    {
        /// <summary>
        /// 战斗Id
        /// </summary>
        public ObjectId BattleId { get; set; }
        /// <summary>
        /// 蓝方国家名
        /// </summary>
        public string BlueFactionName { get; set; }
        /// <summary>
        /// 红方国家名
        /// </summary>
        public string RedFactionName { get; set; }
        /// <summary>
        /// 蓝方荣耀玩家派出的动物总数
        /// </summary>
        public int BlueAllAnimalAmount { get; set; }
        /// <summary>
        /// 红方荣耀玩家派出的动物总数
        /// </summary>
        public int RedAllAnimalAmount { get; set; }
        /// <summary>
        /// 蓝方荣耀玩家派出动物的总战力
        /// </summary>
        public int BlueAllPower { get; set; }
        /// <summary>
        /// 红方荣耀玩家派出动物的总战力
        /// </summary>
        public int RedAllPower { get; set; }
        /// <summary>
        /// 蓝方死亡动物的数量
        /// </summary>
        public int BlueLoseAnimalAmount { get; set; }
        /// <summary>
        /// 红方死亡动物的数量
        /// </summary>
        public int RedLoseAnimalAmount { get; set; }
        /// <summary>
        /// 蓝方死亡动物的战力
        /// </summary>
        public int BlueLosePower { get; set; }
        /// <summary>
        /// 红方死亡动物的战力
        /// </summary>
        public int RedLosePower { get; set; }
        /// <summary>
        /// 是否红方获胜
        /// </summary>
        public bool RedWin { get; set; }
        /// <summary>
        /// 战况生成时间
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt { get; set; } = DateTime.Now;
    }
    
    /// <summary>
    /// 大王战国家排名对象
    /// </summary>
    public class KingRankItemContract
    {
        /// <summary>
        /// 排名
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public byte Rank { get; set; }
        /// <summary>
        /// 所在国家Id
        /// </summary>
        public ObjectId FactionId;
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
    /// 大王战实体
    /// </summary>
    public class KingBattleEntity:Header.EntityBase
    {
        /// <summary>
        /// 开始标识
        /// </summary>
        public bool Started;
        /// <summary>
        /// 荣耀国家Id
        /// </summary>
        public ObjectId LeaderFactionId;
        /// <summary>
        /// 荣耀国家名
        /// </summary>
        public string LeaderFactionName;
        /// <summary>
        /// 当前国家排名
        /// </summary>
        public KingRankItem RankItem;
        /// <summary>
        /// 历史国家排名
        /// </summary>
        public System.Collections.Generic.List<KingRankItem> RankList = new System.Collections.Generic.List<KingRankItem>();
        /// <summary>
        /// 大王战开始时间
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt { get; set; } = DateTime.Now;
    }

    /// <summary>
    /// 奖券总表
    /// </summary>
    public class LotteryEntity : Header.EntityBase
    {
        /// <summary>
        /// 区服Id
        /// </summary>
        public MongoDB.Bson.ObjectId OwnerId { get; set; }
        /// <summary>
        /// 玩家Id
        /// </summary>
        public int PlayerId { get; set; }
        /// <summary>
        /// 玩家名
        /// </summary>
        public string PlayerName { get; set; }
        /// <summary>
        /// 周数
        /// </summary>
        public int WeekOfYear { get; set; }
        /// <summary>
        /// 年份
        /// </summary>
        public int Year { get; set; }
        /// <summary>
        /// 总抽奖数
        /// </summary>
        public int TotalAmount { get; set; }
        /// <summary>
        /// 单抽数量
        /// </summary>
        public int SingleAmount { get; set; }
        /// <summary>
        /// 10抽数量
        /// </summary>
        public int TenAmount { get; set; }
        /// <summary>
        /// 第一层是否已经领取
        /// </summary>
        public bool Step1Received { get; set; }
        /// <summary>
        /// 第二层是否已经领取
        /// </summary>
        public bool Step2Received { get; set; }
        /// <summary>
        /// 第三层是否已经领取
        /// </summary>
        public bool Step3Received { get; set; }
        /// <summary>
        /// 第四层是否已经领取
        /// </summary>
        public bool Step4Received { get; set; }
        /// <summary>
        /// 第五层是否已经领取
        /// </summary>
        public bool Step5Received { get; set; }
        /// <summary>
        /// 第六层是否已经领取
        /// </summary>
        public bool Step6Received { get; set; }
        /// <summary>
        /// 第七层是否已经领取
        /// </summary>
        public bool Step7Received { get; set; }
        /// <summary>
        /// 记录创建时间
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// 最后更新时间
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime UpdatedAt { get; set; }

    }
    /// <summary>
    /// 奖券获奖日志
    /// </summary>
    public class LotteryLogEntity : Header.EntityBase
    {
        /// <summary>
        /// 玩家Id
        /// </summary>
        public MongoDB.Bson.ObjectId OwnerId { get; set; }
        /// <summary>
        /// 玩家Id
        /// </summary>
        public int PlayerId { get; set; }
        /// <summary>
        /// 玩家名
        /// </summary>
        public string PlayerName { get; set; }
        /// <summary>
        /// 服务器名
        /// </summary>
        public string ServerName { get; set; }
        /// <summary>
        /// 服务器Id
        /// </summary>
        public int ServerId { get; set; }
        /// <summary>
        /// 获奖内容
        /// </summary>
        public string Log { get; set; }
        /// <summary>
        /// 道具Id
        /// </summary>
        public int ItemId { get; set; }
        /// <summary>
        /// 获奖时间
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt { get; set; }
    }
}
