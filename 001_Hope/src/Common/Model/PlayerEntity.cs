using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using Hope.Common.Code;
using Hope.Common.Meta.Model;

namespace Hope.Common.Model
{
    /// <summary>
    /// 角色实体
    /// </summary>
    public class PlayerEntity : Header.EntityBase
    {
        /// <summary>
        /// 相对于游戏大世界的位置
        /// </summary>
        public PlayerPosition Position;
        /// <summary>
        /// 账户Id
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public int UserId { get; set; }
        /// <summary>
        /// 玩家Id
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public int PlayerId { get; set; }
        /// <summary>
        /// 角色名
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public string Name { get; set; }
        /// <summary>
        /// 称号
        /// </summary>
        [NetworkDataMember(Code = 23)]
        public string Title { get; set; }
        /// <summary>
        /// 角色类型
        /// </summary>
        [NetworkDataMember(Code = 4)]
        public byte CharacterType { get; set; }
	    /// <summary>
	    /// 角色等级
	    /// </summary>
	    [NetworkDataMember(Code = 5)]
	    public int Level { get; set; }

        /// <summary>
        /// 角色阶级
        /// </summary>
        [NetworkDataMember(Code = 31)]
        public byte Stage { get; set; }

        /// <summary>
        /// 当前经验
        /// </summary>
        [NetworkDataMember(Code = 6)]
	    public long Exp { get; set; }
	    /// <summary>
	    /// 升级所需经验
	    /// </summary>
	    [NetworkDataMember(Code = 7)]
	    public long ExpMax { get; set; }
	    /// <summary>
	    /// 所在大地图
	    /// </summary>
	    [NetworkDataMember(Code = 8)]
	    public byte MapId { get; set; }
	    /// <summary>
	    /// 大地图X坐标
	    /// </summary>
	    [NetworkDataMember(Code = 9)]
	    public byte X { get; set; }
	    /// <summary>
	    /// 大地图Y坐标
	    /// </summary>
	    [NetworkDataMember(Code = 10)]
	    public byte Y { get; set; }
        /// <summary>
        /// 角色增益列表
        /// </summary>
        [NetworkDataMember(Code = 11)]
        public List<IntItem> Gains { get; set; } = new List<IntItem>();
        /// <summary>
        /// 创建时间
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
	    [NetworkDataMember(Code = 15)]
	    public DateTime CreatedAt { get; set; }
	    /// <summary>
	    /// 更新时间
	    /// </summary>
	    [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
	    [NetworkDataMember(Code = 16)]
	    public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// 生物属性
        /// </summary>
        [NetworkDataMember(Code = 13)]
        public CreatureAttribute Attribute { get; set; } = new CreatureAttribute();

        /// <summary>
        /// 魅力值
        /// </summary>
        [NetworkDataMember(Code = 18)]
	    public int Charm { get; set; }
        /// <summary>
        /// 总累积消费钻石数量
        /// </summary>
        [NetworkDataMember(Code = 19)]
	    public int TotalCost { get; set; }
        /// <summary>
        /// 主角战力
        /// </summary>
        [NetworkDataMember(Code = 20)]
	    public int PlayerPower { get; set; }
        /// <summary>
        /// 总战力
        /// </summary>
        [NetworkDataMember(Code = 22)]
	    public int TotalPower { get; set; }
        /// <summary>
        /// 是否在线
        /// </summary>
        [NetworkDataMember(Code = 21)]
	    public bool Online { get; set; }
        /// <summary>
        /// 国家编号
        /// </summary>
        [NetworkDataMember(Code = 24)]
        public CountryTypeCode Country { get; set; }

        /// <summary>
        /// 玩家随机到的法术的个数
        /// </summary>
        public byte RandomSpellsNumber { get; set; }
        /// <summary>
        /// 玩家当前随机出的法术
        /// </summary>
        [NetworkDataMember(Code = 26)]
        public List<ByteItem> RandomSpells { get; set; } = new List<ByteItem>();

        /// <summary>
        /// These three lists and the three unsaved lists below carry no network member code. They
        /// are stored with the player but not sent to clients; only RandomSpells is sent.
        /// </summary>
        public List<ByteItem> RandomSpells1 { get; set; } = new List<ByteItem>();
        /// <summary>
        /// Second of the numbered spell lists, initialised empty like the others.
        /// </summary>
        public List<ByteItem> RandomSpells2 { get; set; } = new List<ByteItem>();
        /// <summary>
        /// Third of the numbered spell lists, initialised empty like the others.
        /// </summary>
        public List<ByteItem> RandomSpells3 { get; set; } = new List<ByteItem>();
        /// <summary>
        /// The unsaved lists are paired by number with the spell lists above. Each starts empty,
        /// not null.
        /// </summary>
        public List<ByteItem> UnSavedSpellList1 { get; set; } = new List<ByteItem>();
        /// <summary>
        /// Second unsaved list, paired with RandomSpells2.
        /// </summary>
        public List<ByteItem> UnSavedSpellList2 { get; set; } = new List<ByteItem>();
        /// <summary>
        /// Third unsaved list, paired with RandomSpells3.
        /// </summary>
        public List<ByteItem> UnSavedSpellList3 { get; set; } = new List<ByteItem>();

        /// <summary>
        /// Public fields rather than properties, so the BSON driver stores them as fields. They
        /// have no network code and never reach the client.
        /// </summary>
        public int OriginalServerId;
        /// <summary>
        /// Stored alongside OriginalServerId and kept with the player record.
        /// </summary>
        public string OriginalServerName;
        /// <summary>
        /// 原始数据库连接
        /// </summary>
        public string OriginalDbUrl;
        /// <summary>
        /// 是否虚拟角色
        /// </summary>
        [BsonIgnore] public bool IsVirtual;
    }
    /// <summary>
    /// 生物属性
    /// </summary>
    public class CreatureAttribute
        {
            /// <summary>
            /// 生命
            /// </summary>
            public int Hp { get; set; }
            /// <summary>
            /// 生命上限
            /// </summary>
            public int HpMax { get; set; }
            /// <summary>
            /// 魔法
            /// </summary>
            public int Mp { get; set; }
            /// <summary>
            /// 魔力上限
            /// </summary>
            public int MpMax { get; set; }
            /// <summary>
            /// 攻击
            /// </summary>
            public int Ap { get; set; }
            /// <summary>
            /// 魔攻
            /// </summary>
            public int Sp { get; set; }
            /// <summary>
            /// 防御
            /// </summary>
            public int Df { get; set; }
            /// <summary>
            /// 魔防
            /// </summary>
            public int Mf { get; set; }
        }
        /// <summary>
        /// 玩家位置对象
        /// 相对于大世界
        /// </summary>
        public class PlayerPosition
        {
            /// <summary>
            /// 地图Id
            /// </summary>
            public byte MapId;
            /// <summary>
            /// X
            /// </summary>
            public float X;
            /// <summary>
            /// Y
            /// </summary>
            public float Y;
        }
}
