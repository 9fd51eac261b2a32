using Hope.Common.Code;
using Hope.Common.Header;
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace Hope.Common.Model
{
    /// <summary>
    /// 大地图中显示的对象
    /// </summary>
    public class MmoClientItem
    {
        /// <summary>
        /// 对象Id
        /// </summary>
        public ObjectId Id { get; set; }
        /// <summary>
        /// 大地图对象类型
        /// </summary>
        public MmoTypeCode MmoType { get; set; }
        /// <summary>
        /// 模型类型Id
        /// </summary>
        public short ModelTypeId { get; set; }
        /// <summary>
        /// 显示的名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 显示的头衔
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 是否队长
        /// </summary>
        public bool IsTeamLeader { get; set; }
        /// <summary>
        /// 是否战斗中
        /// </summary>
        public bool IsInBattle { get; set; }
        /// <summary>
        /// 显示的星级
        /// </summary>
        public byte Star { get; set; }
        /// <summary>
        /// 显示的阶级
        /// </summary>
        public byte Stage { get; set; }

        /// <summary>
        /// Parameterless constructor, so serializers and object initializers can create the item
        /// before setting its properties.
        /// </summary>
        public MmoClientItem()
        { }

        /// <summary>
        /// The parameter order differs from the property order: stage comes fourth but is assigned
        /// last, and isLeader and inBattle map to IsTeamLeader and IsInBattle. Callers passing
        /// positional arguments must follow this signature, not the declaration order.
        /// </summary>
        public MmoClientItem(ObjectId id, MmoTypeCode mmoType, short modelTypeId,byte stage, string name, string title, bool isLeader, bool inBattle, byte star)
        {
            // The id identifies the object on the big map and is copied as given.
            Id = id;
            // The enum value is kept as is here. The contract type carries the map type as a byte
            // instead.
            MmoType = mmoType;
            // Model type selects which model the client shows for this object.
            ModelTypeId = modelTypeId;
            // Name and title are stored without checks, so null stays null.
            Name = name;
            // Title may be empty for objects that have no title to show.
            Title = title;
            // Marks whether this object is shown as a team leader.
            IsTeamLeader = isLeader;
            // Marks whether this object is shown as being in a battle.
            IsInBattle = inBattle;
            // Star and stage are bytes, so each ranges from 0 to 255.
            Star = star;
            // Assigned last although passed fourth. See the constructor's parameter order.
            Stage = stage;
        }
    }

    /// <summary>
    /// Network form of a big map object. Unlike the client item it carries a position and sends the
    /// map type as a byte.
    /// </summary>
    public class MmoItemContract
    {
        /// <summary>
        /// 对象Id
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public ObjectId Id { get; set; }
        /// <summary>
        /// 对象类型
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public byte MmoType { get; set; }
        /// <summary>
        /// 类型Id
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public short ModelTypeId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public string Name { get; set; }
        /// <summary>
        /// 头衔
        /// </summary>
        [NetworkDataMember(Code = 5)]
        public string Title { get; set; }
        /// <summary>
        /// 位置
        /// </summary>
        [NetworkDataMember(Code = 6)]
        public Vector Position { get; set; }
    }
}
