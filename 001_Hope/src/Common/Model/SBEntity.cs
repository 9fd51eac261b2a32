/*
 * Keeps three lists of IntItem values for one entity. Each list starts empty, so callers can add
 * to it without a null check.
 */
using Hope.Common.Protocol;
using System.Collections.Generic;

namespace Hope.Common.Model
{
    /// <summary>
    /// Only the two refine lists carry network codes, 4 and 5, while Gains has none.
    /// </summary>
    public class SBEntity : Header.EntityBase
    {
        /// <summary>
        /// 获取的奖励物品
        /// </summary>
        public List<IntItem> Gains { get; set; } = new List<IntItem>();
        /// <summary>
        /// 提炼所得
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public List<IntItem> RefineGains { get; set; } = new List<IntItem>();

        /// <summary>
        /// 未保存的提炼所得
        /// </summary>
        [NetworkDataMember(Code = 5)]
        public List<IntItem> UnSavedRefineGains { get; set; } = new List<IntItem>();
    }
}
