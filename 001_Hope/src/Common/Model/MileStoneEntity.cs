/*
 * Holds one player's milestone flags, a list of short values and a map from stage to the highest
 * value met. The flags, the list and the refresh time carry network codes, but the map does not.
 */
using Hope.Common.Header;
using Hope.Common.Protocol;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace Hope.Common.Model
{
    /// <summary>
    /// 个人里程碑
    /// </summary>
    public class MileStoneEntity : EntityBase
    {
        /// <summary>
        /// 免费招募
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public bool DayFreeRecruitment { get; set; }

        /// <summary>
        /// 单笔礼包记录
        /// </summary>
        [NetworkDataMember(Code = 5)]
        public bool RefAward { get; set; }

        /// <summary>
        /// 单笔礼包记录
        /// </summary>
        [NetworkDataMember(Code = 6)]
        public List<short> SingleAwardList { get; set; } = new List<short>();

        /// <summary>
        /// 已遇过的怪
        /// key：幻兽阶级   value: 当前阶级遇见的最高战力怪
        /// </summary>
        public Dictionary<int, int> MileStoneDictionary = new Dictionary<int, int>();

        /// <summary>
        /// Each new object gets the current local time. The Local kind makes the BSON driver hand
        /// stored values back as local time.
        /// </summary>
        [NetworkDataMember(Code = 100), BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime RefreshAt { get; set; } = DateTime.Now;
    }
}
