using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace Hope.Common.Model
{
    /// <summary>
    /// 棋子和对手
    /// </summary>
    public class Chess
    {
        /// <summary>
        /// 棋子名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 棋子Id
        /// </summary>
        public ObjectId Id { get; set; }
        /// <summary>
        /// 棋子位置
        /// </summary>
        public Vector Postion { get; set; }
    }
}
