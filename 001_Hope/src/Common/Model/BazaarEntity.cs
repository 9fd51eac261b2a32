/*
 * Describes one bazaar listing: its owner, prop type and item, a float unit price, and the total,
 * sold and retrieved amounts, with a status and a good serial.
 */
using Hope.Common.Header;
using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Hope.Common.Model
{
    public class BazaarEntity : EntityBase
    {
        public ObjectId OwnerId { get; set; }

        public short PropTypeId { get; set; }

        public ObjectId ItemId { get; set; }

        public float Price { get; set; }

        public int TotalAmount { get; set; }

        public int SoldAmount { get; set; }

        public int RetrieveAmount { get; set; }

        public BazaarStatusTypeCode Status { get; set; }

        public string GoodSn { get; set; }
    }
}
