using Hope.Common.Header;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System;

namespace Hope.Common.Model
{
    /// <summary>
    /// 市场更新日志
    /// </summary>
    public class MarketLogEntity : EntityBase
    {
        /// <summary>
        /// 商品Id
        /// </summary>
        public ObjectId GoodId { get; set; }
        /// <summary>
        /// 卖方大区Id
        /// </summary>
        public int ServerId { get; set; }
        /// <summary>
        /// 卖方大区名
        /// </summary>
        public string ServerName { get; set; }
        /// <summary>
        /// 卖方角色Id
        /// </summary>
        public ObjectId SellerActorId { get; set; }
        /// <summary>
        /// 卖方玩家Id
        /// </summary>
        public int SellerPlayerId { get; set; }
        /// <summary>
        /// 卖方玩家名
        /// </summary>
        public string SellerPlayerName { get; set; }
        /// <summary>
        /// 带卖商品快照
        /// </summary>
        public PropEntity OriginalProp { get; set; }
        /// <summary>
        /// 买方角色Id
        /// </summary>
        public ObjectId BuyerActorId { get; set; }
        /// <summary>
        /// 买方玩家Id
        /// </summary>
        public int BuyerPlayerId { get; set; }
        /// <summary>
        /// 买方玩家名
        /// </summary>
        public string BuyerPlayerName { get; set; }
        /// <summary>
        /// 库存
        /// </summary>
        public int Stock { get; set; }
        /// <summary>
        /// 交易数量
        /// </summary>
        public int Amount { get; set; }
        /// <summary>
        /// 商品单价
        /// </summary>
        public int Price { get; set; }
        /// <summary>
        /// 总价
        /// </summary>
        public int TotalPrice { get; set; }
        /// <summary>
        /// 交易税比例
        /// </summary>
        public byte TransactionTax { get; set; }
        /// <summary>
        /// 交纳的税额
        /// </summary>
        public int TotalTax { get; set; }
        /// <summary>
        /// 卖家实际所得
        /// </summary>
        public int TotalReceivedPrice { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// 结算时间
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime UpdatedAt { get; set; }
    }
}
