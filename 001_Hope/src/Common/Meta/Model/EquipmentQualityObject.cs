/*
 * Plain data class for an equipment grade. It holds limits on stage, level, attribute points and
 * gem count for one part, plus a gain per enhancement type, and it has no spreadsheet loader.
 */
using Hope.Common.Code;
using Hope.Common.Model;
using System;
using System.Collections.Generic;


namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// 装备的档次，决定着提升属性的上限，以及可以镶嵌的宝石数量
    /// </summary>
    [Serializable]
    public class EquipmentQualityObject
    {
        public int Id;

        public string Name;

        /// <summary>
        /// 部位
        /// </summary>
        public EquipmentPartTypeCode Part;

        /// <summary>
        /// 算法阶级中所限制的上限
        /// </summary>
        public byte StageLimit;

        public short LevelLimit;

        public short AttributePointLimit;

        public byte GemstoneAmountLimit;


        /// <summary>
        /// Created empty for each instance, with one float gain per enhancement type.
        /// </summary>
        public Dictionary<EnhancementTypeCode, float> Gains = new Dictionary<EnhancementTypeCode, float>();
    }
}
