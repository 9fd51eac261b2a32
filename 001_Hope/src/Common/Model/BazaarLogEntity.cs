/*
 * Records one bazaar order log: owner, good and order serials, integer prices, a crystal amount
 * and a prop list held as a string. Its creation and update times come back from the MongoDB
 * driver as local time.
 */
using Hope.Common.Code;
using Hope.Common.Header;
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    public class BazaarLogEntity : EntityBase
    {
        public ObjectId OwnerId;
        public string GoodSn;
        public string OrderSn;
        public int WechatPrice;
        public int TotalPrice;
        public int CrystalAmount;
        public string PropList;
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt;
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime UpdatedAt;
    }
}
