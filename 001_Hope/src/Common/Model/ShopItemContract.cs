/*
 * Network description of one shop listing: its id, the prop it sells, price and currency, an Order
 * byte, and a quota type with its quota value and remaining amount.
 */
using Hope.Common.Code;
using Hope.Common.Protocol;

namespace Hope.Common.Model
{
    public class ShopItemContract
    {
        [NetworkDataMember(Code = 1)]
        public short ShopItemId { get; set; }

        [NetworkDataMember(Code = 2)]
        public short PropId { get; set; }

        [NetworkDataMember(Code = 3)]
        public ShopQuotaType ShopQuotaType { get; set; }

        [NetworkDataMember(Code = 4)]
        public int RemainAmount { get; set; }

        [NetworkDataMember(Code = 5)]
        public int QuotaValue { get; set; }

        [NetworkDataMember(Code = 6)]
        public byte Order { get; set; }

        [NetworkDataMember(Code = 7)]
        public int Price { get; set; }

        [NetworkDataMember(Code = 8)]
        public CurrencyTypeCode CurrencyType { get; set; }
    }
}
