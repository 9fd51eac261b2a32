/*
 * Thread shop entry: an id, a thread id, a signed price and a props string.
 */
namespace Hope.Common.Protocol
{
    public class ThreadShopItem
    {
        public int id;
        public int thread_id;
        public int price; //大于零则说明卖，小于零则说明收购
        public string props;
    }
}
