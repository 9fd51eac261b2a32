/*
 * Data shapes for web API payloads: token strings, an account's user id with nickname and
 * headimgurl, server listings, and ad battle log rows. The public snake_case fields let
 * Newtonsoft.Json fill them from JSON keys of the same names.
 */
using Hope.Common.Code;
using Newtonsoft.Json;
using System;

namespace Hope.Common.Protocol
{
    /// <summary>
    /// Every token value, expires_in included, is kept as a string rather than a number.
    /// </summary>
    public class TokenObject
    {
        public string token_type;
        public string expires_in;
        public string access_token;
        public string refresh_token;
    }

    public class WechatObject
    {
        public int user_id;
        public string nickname;
        public string headimgurl;
    }


    public class ServerObject
    {
        public int id;
        public string name;
        public int status;
        public bool recommend;
        public string category;
        public string server_ip;
        public int server_port;
        public string api_url;
        public string database_ip;
        /// <summary>
        /// open_at and closed_at deserialize as DateTime, and a missing value leaves
        /// DateTime.MinValue.
        /// </summary>
        public DateTime open_at;
        public DateTime closed_at;
        public string config_name;
        public int parent_server_id;
        public PublishType type;
        public ServerType server_type;
        public bool is_open;
        public byte order;
        public bool can_pay;
        public bool can_trade;
        public string version;
        public string upgrade_url;
        public string upgrade_content;
        public byte region; //大区

        /// <summary>
        /// Computed and excluded from JSON: server_ip "host" with server_port 7000 gives
        /// "host:7000".
        /// </summary>
        [JsonIgnore]
        public string url
        {
            get
            {
                return server_ip + ":" + server_port.ToString();
            }
        }
    }

    public class DzqGameAdBattleLogWebModel
    {
        public int id;
        public int server_id;
        public string server_name;
        public short status;
        public int ad_value;
        public int v;
    }
}
