using MongoDB.Bson;
using Hope.Common.Protocol;

namespace Hope.Common.Header
{
    /// <summary>
    /// 基础实体
    /// </summary>
    public class EntityBase
    {
        /// <summary>
        /// 系统ID，由框架生成，确保唯一
        /// </summary>
        [NetworkDataMember(Code = 0)]
        public ObjectId Id { get; set; }
    }
}
