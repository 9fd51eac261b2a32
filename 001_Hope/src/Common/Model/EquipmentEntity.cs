/*
 * Equipment for players and for animals, held as two parallel entities that both take their codes
 * from PlayerEquipmentEntityTypeCode, so a given code names the matching field in each. The player
 * version adds refine gains and a virtual flag. Lists start empty, while the two PropEntity
 * references and IsVirtual carry no code.
 */
using Hope.Common.Protocol;
using MongoDB.Bson;
using System.Collections.Generic;

namespace Hope.Common.Model
{
    public class PlayerEquipmentEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)PlayerEquipmentEntityTypeCode.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)PlayerEquipmentEntityTypeCode.Part)]
        public byte Part { get; set; }

        [NetworkDataMember(Code = (byte)PlayerEquipmentEntityTypeCode.Level)]
        public int Level { get; set; }

        /// <summary>
        /// IntItem pairs a byte Id with an int V, so refine gain ids range from 0 to 255.
        /// </summary>
        [NetworkDataMember(Code = (byte)PlayerEquipmentEntityTypeCode.UnSavedRefineGains)]
        public List<IntItem> UnSavedRefineGains { get; set; } = new List<IntItem>();

        [NetworkDataMember(Code = (byte)PlayerEquipmentEntityTypeCode.LevelUpPropList)]
        public List<IntIntItem> LevelUpPropList { get; set; } = new List<IntIntItem>();

        [NetworkDataMember(Code = (byte)PlayerEquipmentEntityTypeCode.GemstoneLevel)]
        public int GemstoneLevel { get; set; }

        /// <summary>
        /// SBPropEntity and XQPropEntity start null, as nothing here assigns them.
        /// </summary>
        public PropEntity SBPropEntity { get; set; }
        public PropEntity XQPropEntity { get; set; }
        public bool IsVirtual{ get; set; }
    }

    public class AnimalEquipmentEntity : Header.EntityBase
    {
        [NetworkDataMember(Code = (byte)PlayerEquipmentEntityTypeCode.OwnerId)]
        public ObjectId OwnerId { get; set; }

        [NetworkDataMember(Code = (byte)PlayerEquipmentEntityTypeCode.Part)]
        public byte Part { get; set; }

        [NetworkDataMember(Code = (byte)PlayerEquipmentEntityTypeCode.Level)]
        public int Level { get; set; }

        /// <summary>
        /// The animal version has no UnSavedRefineGains, and its LevelUpPropList reuses the player
        /// list's code.
        /// </summary>
        [NetworkDataMember(Code = (byte)PlayerEquipmentEntityTypeCode.LevelUpPropList)]
        public List<IntIntItem> LevelUpPropList { get; set; } = new List<IntIntItem>();

        [NetworkDataMember(Code = (byte)PlayerEquipmentEntityTypeCode.GemstoneLevel)]
        public int GemstoneLevel { get; set; }

        public PropEntity SBPropEntity { get; set; }

        public PropEntity XQPropEntity { get; set; }
    }
}
