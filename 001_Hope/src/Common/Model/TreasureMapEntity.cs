using Hope.Common.Protocol;
using MongoDB.Bson.Serialization.Attributes;

namespace Hope.Common.Model
{
    /// <summary>
    /// 藏宝图实体
    /// </summary>
    public class TreasureMapEntity : PropEntity
    {
        /// <summary>
        /// 地图Id
        /// </summary>
        [NetworkDataMember(Code = 51)]
        public byte Map { get; set; }

        /// <summary>
        /// X坐标
        /// </summary>
        [NetworkDataMember(Code = 52)]
        public short X { get; set; }

        /// <summary>
        /// Y坐标
        /// </summary>
        [NetworkDataMember(Code = 53)]
        public short Y { get; set; }
    }
}
