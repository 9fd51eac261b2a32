/*
 * Byte codes naming the fields of an animal entity, from 1 to 32 with no gaps; no member is 0, so
 * a default value names no field.
 */
namespace Hope.Common.Model
{
    public enum AnimalEntityCode : byte
    {
        AnimalTypeId = 1,

        NickName = 2,

        Level = 3,

        Active = 4,

        OwnerId = 5,

        Exp = 6,

        ExpMax = 7,

        Growth = 8,

        Score = 9,

        Star = 10,

        Attribute = 11,

        Gains = 12,

        FixSpells = 13,

        RandomSpells = 14,

        HatLevel = 15,

        ShoeLevel = 16,

        ClothLevel = 17,

        WeaponLevel = 18,

        NecklaceLevel = 19,

        Fragment = 20,

        FragmentConsume = 21,

        FollowMe = 22,

        AnimalPower = 23,

        ReceiveExp = 24,

        /// <summary>
        /// XL_HP through XL_IMF hold 25 to 29, and the names after HeroRank share these values, so
        /// converting 25 back to text may give either name.
        /// </summary>
        XL_HP = 25,

        XL_SP = 26,

        XL_AP = 27,

        XL_IDF = 28,

        XL_IMF = 29,

        Quality = 30,

        TeamTypeList = 31,

        /// <summary>
        /// Highest distinct code; every member after it reuses a value from 25 to 29.
        /// </summary>
        HeroRank = 32,

        /// <summary>
        /// Names the client's training (修炼) buttons send; each shares the XL_ code's value.
        /// </summary>
        Hp = XL_HP,

        Sp = XL_SP,

        Ap = XL_AP,

        AntiPhysical = XL_IDF,

        AntiMagic = XL_IMF,
    }
}
