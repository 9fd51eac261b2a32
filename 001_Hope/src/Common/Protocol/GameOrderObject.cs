/*
 * Order record linking a good_sn to props, amounts, prices, byte order and pay status codes, and
 * string payment fields.
 */
using Hope.Common.Code;
using Hope.Common.Model;

namespace Hope.Common.Protocol
{
    public class GameOrderObject
    {
        public string order_sn;
        public string good_sn;
        public string prop_list;
        public int crystal_amount;
        public int gift_day_amount;
        public int total_price;
        public int amount;
        public int price;
        public byte order_status;
        public byte pay_status;
        public short prop_id;
        public string gameobject_id;
        /// <summary>
        /// These payment parameters, timestamp included, are kept as strings and none is parsed
        /// here.
        /// </summary>
        public string prepay_id;
        public string package;
        public string noncestr;
        public string timestamp;
        public string sign;
    }
}
