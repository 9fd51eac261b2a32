/*
 * Declares JSON response shapes: error lists, announcements, 422 validation errors, generic
 * wrappers that nest type-T attributes beside a type and id, a user record and the login response.
 * Newtonsoft.Json fills the plain public fields from matching keys.
 */
using System;
using Hope.Common.Code;
using Newtonsoft.Json;

namespace Hope.Common.Protocol
{
    //==============================
    // Error
    //==============================
    public class HttpErrorResponse
    {
        public class Error
        {
            public int status;
            public string code;
        }

        /// <summary>
        /// One response can carry several errors, each with a numeric status and a string code.
        /// </summary>
        public Error[] errors;
    }

    //==============================
    // Announcement
    //==============================
    public class AnnouncementObject
    {
        public string title;
        public string content;
    }

    //==============================
    // Error 422
    //==============================
    public class Error422
    {
        public int status;
        public string code;
        /// <summary>
        /// Unlike HttpErrorResponse.Error, a 422 entry also lists detail strings.
        /// </summary>
        public string[] detail;
    }

    //==============================
    // Base json variant
    //==============================

    #region JSON格式包装对象

    public class JsonItem<T>
    {
        public string type;
        public int id;
        /// <summary>
        /// T is the payload type, so SingleJsonData&lt;DiscuzUser&gt; reads
        /// {data:{type,id,attributes:{...}}}.
        /// </summary>
        public T attributes;
    }

    public class SingleJsonData<T>
    {
        public JsonItem<T> data;
    }

    public class ListJsonData<T>
    {
        /// <summary>
        /// The same wrapper as SingleJsonData, but data is an array for list responses.
        /// </summary>
        public JsonItem<T>[] data;
    }

    public class Error422Response
    {
        public Error422[] errors;
    }

    #endregion

    //==============================
    // User
    //==============================
    public class DiscuzUser
    {
        public int id;
        public string username;
        public string avatarUrl;
        public bool mobile_ready;
        public bool wechat_ready;
        public bool game_manager;
        /// <summary>
        /// The JSON value must convert to PlayerStatus, or deserialization fails.
        /// </summary>
        public PlayerStatus status;
        public bool game_tester;
        public bool can_pay;
        public bool has_password;
        public int name_changed_amount;
    }

    //==============================
    // Login
    //==============================
    public class DiscuzLoginResponse
    {
        public class Data
        {
            public string type;
            /// <summary>
            /// This id is a string, whereas JsonItem&lt;T&gt;.id is an int, so the login payload
            /// does not fit the generic wrapper.
            /// </summary>
            public string id;
            public Attribute attributes;
        }

        /// <summary>
        /// The same four token strings as TokenObject, nested under data.attributes.
        /// </summary>
        public class Attribute
        {
            public string token_type;
            public string expires_in;
            public string access_token;
            public string refresh_token;
        }

        public Data data;
    }
}
