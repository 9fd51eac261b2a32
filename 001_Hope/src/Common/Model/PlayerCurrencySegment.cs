namespace Hope.Common.Model
{
    /// <summary>
    /// Wire codes of CurrencyEntity's fields, numbered from 1 in field order.
    /// </summary>
    public enum PlayerCurrencySegment : byte
    {
        OwnerId = 1,

        Crystal = 2,

        Jade = 3,

        Power = 4,

        Contribution = 5,

        Silver = 6,

        FactionBattleScore = 7,

        Wood = 8,

        Iron = 9,

        Mine = 10,

        Grain = 11,

        Soldier = 12,

        BindCrystal = 13,

        WishCrystal = 14,

        Balance = 15,

        xljj = 16,

        ryxz = 17,

        RealCrystal = 18,
    }
}
