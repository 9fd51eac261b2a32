/*
 * Byte-backed enum naming thirty-three player fields with consecutive values 0x01 through 0x21 and
 * no member at zero. Hex digits switch between lower and upper case, but no value is skipped.
 */
namespace Hope.Common.Model
{
    public enum PlayerEntityCode : byte
    {
        UserId = 0x01,

        PlayerId = 0x02,

        Name = 0x03,

        CharacterType = 0x04,

        Level = 0x05,

        Exp = 0x06,

        ExpMax = 0x07,

        MapId = 0x08,

        X = 0x09,

        Y = 0x0a,

        Gains = 0x0b,

        Spells = 0x0c,

        Attribute = 0x0d,

        EquipmentGroup = 0x0e,

        CreatedAt = 0x0f,

        UpdatedAt = 0x10,

        FactionName = 0x11,

        Charm = 0x12,

        TotalCost = 0x13,

        PlayerPower = 0x14,

        Online = 0x15,

        TotalPower = 0x16,

        Title = 0x17,

        Country = 0x18,

        UniqueId = 0x19,

        /// <summary>
        /// RandomSpells and UnSavedRefineGains each come in three numbered sets. Their values
        /// interleave with other members rather than sitting together, so order by value does not
        /// group them.
        /// </summary>
        RandomSpells = 0x1A,

        UnSavedRefineGains = 0x1B,

        ActiveRandomSpellNumber = 0x1C,

        RandomSpells2 = 0x1D,

        UnSavedRefineGains2 = 0x1E,

        Stage = 0x1F,

        RandomSpells3 = 0x20,

        UnSavedRefineGains3 = 0x21,
    }
}
