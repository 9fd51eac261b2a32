/*
 * Holds a reward code with its prop list, a user-referrer pair, and a post's content.
 */
namespace Hope.Common.Protocol
{
    public class VipRewardCode
    {
        public int id;
        public string code;
        public string prop_list;
    }

    public class UserDistribution
    {
        public int user_id;
        public int ref_id;
    }

    public class UserPost
    {
        public string content;
    }
}
