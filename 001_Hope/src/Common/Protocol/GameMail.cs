/*
 * Shapes a game mail sent to a list of player ids, plus per-delivery log rows.
 */
using System.Collections.Generic;

namespace Hope.Common.Protocol
{
    public class GameMail
    {
        public int id;
        public string title;
        public string content;
        /// <summary>
        /// Null unless set; holds one entry per recipient player id.
        /// </summary>
        public List<int> player_id_list;
        /// <summary>
        /// 附件道具列表，保留字符串
        /// </summary>
        public string prop_list;
    }

    public class GameMailLog
    {
        public int id;
        public int mail_id;
        public int server_id;
        public int player_id;
    }
}
