/*
 * Holds one owned animal's record as properties tagged with numeric network codes, stored in
 * MongoDB through BSON mapping except members marked BsonIgnore. GetHash folds the animal's
 * identity, name, level and active flag into one integer.
 */
using Hope.Common.Code;
using Hope.Common.Header;
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hope.Common.Model
{
    public class AnimalEntity : EntityBase
    {
        /// <summary>
        /// The network codes in this class are all distinct but not in declaration order, so a new
        /// member needs an unused code, not simply the next number.
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public short AnimalTypeId { get; set; }

        [NetworkDataMember(Code = 2)]
        public string NickName { get; set; }

        [NetworkDataMember(Code = 3)]
        public int Level { get; set; }

        [NetworkDataMember(Code = 4)]
        public bool Active { get; set; }

        [NetworkDataMember(Code = 24)]
        public bool ReceiveExp { get; set; }

        [NetworkDataMember(Code = 5)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = 6)]
        public long Exp { get; set; }

        [NetworkDataMember(Code = 7)]
        public long ExpMax { get; set; }

        [NetworkDataMember(Code = 8)]
        public short Growth { get; set; }

        [NetworkDataMember(Code = 9)]
        public int Score { get; set; }

        [NetworkDataMember(Code = 10)]
        public byte Star { get; set; }

        [NetworkDataMember(Code = 23)]
        public int AnimalPower { get; set; }

        [NetworkDataMember(Code = 25)]
        public byte XL_HP { get; set; }

        [NetworkDataMember(Code = 26)]
        public byte XL_SP { get; set; }

        [NetworkDataMember(Code = 27)]
        public byte XL_AP { get; set; }

        [NetworkDataMember(Code = 28)]
        public byte XL_IDF { get; set; }

        [NetworkDataMember(Code = 29)]
        public byte XL_IMF { get; set; }

        [NetworkDataMember(Code = 30)]
        public byte Quality { get; set; }

        /// <summary>
        /// BsonIgnore keeps this network-coded flag out of database storage.
        /// </summary>
        [NetworkDataMember(Code = 22)]
        [BsonIgnore]
        public bool FollowMe { get; set; }

        [NetworkDataMember(Code = 11)]
        public CreatureAttribute Attribute { get; set; } = new CreatureAttribute();

        [NetworkDataMember(Code = 12)]
        public List<IntItem> Gains { get; set; } = new List<IntItem>();

        [NetworkDataMember(Code = 13)]
        public List<ByteItem> FixSpells { get; set; } = new List<ByteItem>();

        [NetworkDataMember(Code = 14)]
        public List<ByteItem> RandomSpells { get; set; } = new List<ByteItem>();

        [NetworkDataMember(Code = 31)]
        public List<byte> TeamTypeList { get; set; } = new List<byte>();

        /// <summary>
        /// Has no network code and is excluded from BSON storage.
        /// </summary>
        [BsonIgnore]
        public TeamPositionCode TeamPosition { get; set; }

        /// <summary>
        /// Has no network code but is still mapped to BSON as a public property.
        /// </summary>
        public bool IsVirtual { get; set; }

        public int GetHash()
        {
            int has = 0;
            // Only Id, NickName, Level and Active feed the XOR, so changes to Exp or other fields
            // leave the result unchanged.
            has ^= Id.GetHashCode();
            // Folds the characters as h * 31 + c, so "ab" gives 97 * 31 + 98 = 3105. NickName must
            // not be null, because Aggregate throws on a null source.
            has ^= NickName.Aggregate(0, (h, c) => h * 31 + c);
            has ^= Level.GetHashCode();
            has ^= Active.GetHashCode();
            return has;
        }
    }
}
