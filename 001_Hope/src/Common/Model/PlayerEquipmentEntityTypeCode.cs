/*
 * Byte-backed enum naming equipment fields, with values 1 through 13.
 */
namespace Hope.Common.Model
{
    public enum PlayerEquipmentEntityTypeCode : byte
    {
        UserId = 1,

        /// <summary>
        /// Alias of UserId: both names convert to 1, and Enum.ToString on 1 may return either name.
        /// </summary>
        OwnerId = UserId,

        Part = 2,

        Level = 3,

        RefineGains = 4,

        UnSavedRefineGains = 5,

        LevelUpPropList = 6,

        SBPropEntity = 7,

        SBPropId = 8,

        SBGains = 9,

        XQPropEntity = 10,

        XQPropId = 11,

        XQGains = 12,

        GemstoneLevel = 13,
    }
}
