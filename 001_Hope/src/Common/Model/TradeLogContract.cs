using Hope.Common.Protocol;
using MongoDB.Bson;
using Newtonsoft.Json;

namespace Hope.Common.Model
{
    /// <summary>
    /// 交易记录
    /// </summary>
    public class TradeLogContract
    {
        /// <summary>
        /// 日志Id
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public ObjectId Id { get; set; }

        /// <summary>
        /// 道具类型Id
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public short PropTypeId { get; set; }

        /// <summary>
        /// 物品数量
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public int Amount { get; set; }

        /// <summary>
        /// 物品单价
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public int Price { get; set; }

        /// <summary>
        /// 总价
        /// </summary>
        [NetworkDataMember(Code = 5)]
        public int TotalPrice { get; set; }

        /// <summary>
        /// 总税额
        /// </summary>
        [NetworkDataMember(Code = 6)]
        public int TotalTax { get; set; }

        /// <summary>
        ///  总获得
        /// </summary>
        [NetworkDataMember(Code = 7)]
        public int TotalReceived { get; set; }

        /// <summary>
        /// 记录时刻
        /// </summary>
        [NetworkDataMember(Code = 8)]
        public System.DateTime CreatedAt { get; set; }
    }
}
