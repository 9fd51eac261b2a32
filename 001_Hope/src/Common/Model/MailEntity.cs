using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System;

namespace Hope.Common.Model
{
    /// <summary>
    /// 邮件实体
    /// </summary>
    public class MailEntity : Header.EntityBase
    {
        /// <summary>
        /// 账户Id
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public ObjectId OwnerId { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public string Title { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public string Content { get; set; }
        /// <summary>
        /// 道具
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public List<IntIntItem> Props { get; set; } = new List<IntIntItem>();
        /// <summary>
        /// 是否已读
        /// </summary>
        [NetworkDataMember(Code = 5)]
        public bool IsRead { get; set; }
        /// <summary>
        /// 是否已领取
        /// </summary>
        [NetworkDataMember(Code = 6)]
        public bool IsReceived { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [NetworkDataMember(Code = 7), BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        [NetworkDataMember(Code = 8), BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// 实际战斗Id
        /// </summary>
        [NetworkDataMember(Code = 9)]
        public ObjectId BattleId { get; set; }
        /// <summary>
        /// 模拟战斗的GM玩家Id
        /// </summary>
        [NetworkDataMember(Code = 10)]
        public int AdminPlayerId { get; set; }
        /// <summary>
        /// 玩家的通知原因
        /// </summary>
        [NetworkDataMember(Code = 11)]
        public string AdminReason { get; set; }
        /// <summary>
        /// 模拟战报校验码
        /// </summary>
        [NetworkDataMember(Code = 12)]
        public string CheckCode { get; set; }
    }
}
