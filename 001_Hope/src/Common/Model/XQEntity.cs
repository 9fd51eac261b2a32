using Hope.Common.Header;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Hope.Common.Protocol;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Hope.Common.Model
{
    /// <summary>
    /// 元素岛
    /// </summary>
    public class XQEntity : Header.EntityBase
    {
        /// <summary>
        /// 采集矿物获取奖励物品
        /// </summary>
        public List<IntItem> Gains { get; set; } = new List<IntItem>();
        /// <summary>
        /// 系统供给总量
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public List<IntItem> RefineGains { get; set; } = new List<IntItem>();


        /// <summary>
        /// 玩家本周内随机到的（但未刷新版本当前提交）的采矿的兑换码
        /// </summary>
        [NetworkDataMember(Code = 5)]
        public List<IntItem> UnSavedRefineGains { get; set; } = new List<IntItem>();
    }
}
