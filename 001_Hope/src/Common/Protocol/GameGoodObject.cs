/*
 * Snake-case record for one good listing: stock counts, price and listing fee, seller and server
 * identity, prop list text, bazaar status and flags.
 */
using Hope.Common.Code;
using Hope.Common.Model;

namespace Hope.Common.Protocol
{
    public class GameGoodObject
    {
        public string good_sn;
        public short prop_id;
        public string gameobject_id;
        /// <summary>
        /// The three stock counts arrive as separate ints, and nothing here derives stock_available
        /// from the others.
        /// </summary>
        public int stock; // 总库存
        public int stock_available; // 可用库存，=总库存-锁定库存
        public int stock_sold; // 销售数量
        public string title;
        public string desc;
        public int price;
        public byte display_order;
        public int user_id;
        public short server_id;
        public string server_name;
        public int player_id;
        public string player_name;
        /// <summary>
        /// target_server_id is a byte while server_id is a short, so it only holds 0 to 255.
        /// </summary>
        public byte target_server_id;
        public int list_price; //商品上架费
        public string prop_list;
        public int crystal_amount;
        public int gift_day_amount;

        public string sprite;
        public BazaarStatusTypeCode status;
        public bool rmb_only;
        public bool online;

        public string close_reason;
        public int total_limit;
    }
}
