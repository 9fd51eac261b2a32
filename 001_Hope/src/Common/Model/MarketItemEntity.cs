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
    /// 市场带售商品实体
    /// </summary>
    public class MarketItemEntity : EntityBase
    {
        /// <summary>
        /// 服Id
        /// </summary>
        public int ServerId { get; set; }
        /// <summary>
        /// 卖方服名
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
        /// 商品道具
        /// </summary>
        public PropEntity OriginalProp { get; set; }
        /// <summary>
        /// 当前经过拆分的库存
        /// </summary>
        public int Stock { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public int Price { get; set; }
        /// <summary>
        /// 带售商品状态
        /// </summary>
        public MarketSlotStatus Status { get; set; }
        /// <summary>
        /// 带售商品剩余时间（分钟）
        /// </summary>
        public int RemainMinute { get; set; }
        /// <summary>
        /// 交易子品类型
        /// </summary>
        public short TradeCategoryId { get; set; }
        /// <summary>
        /// （总的）总数（作为个人、国战、战盟丰厚奖励的依据）
        /// </summary>
        public int TotalSellAmount { get; set; }
        /// <summary>
        /// （总的）总价（作为个人、国战、战盟丰厚奖励的依据）
        /// </summary>
        public int TotalSellPrice { get; set; }
        /// <summary>
        /// （总的）交纳的税
        /// </summary>
        public int TotalTax { get; set; }
        /// <summary>
        /// （总的）实际所得
        /// </summary>
        public int TotalReceivedPrice { get; set; }
        /// <summary>
        /// （总的）后台提交总额
        /// </summary>
        public int SubmitAmount { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// 账单时间
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// 是否GM标记
        /// </summary>
        public bool IsGameManager { get; set; }
    }
}
