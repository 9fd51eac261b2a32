/*
 * Byte codes for front-end effect types, numbered 1 to 28 with no gaps in alphabetical order of
 * their names, so 0 names no effect. The same names in EffectTypeId carry other numbers, such as
 * DivineJudgment at 4 here and 0 there, so one enum cannot be cast to the other.
 */
namespace Hope.Common.Code
{
    /// <summary>
    /// 前端特效类型代名称
    /// </summary>
    public enum EffectTypeCode : byte
    {
        ConjureAmethystSea = 1,
        ConjureLavaPool = 2,
        ConjureWaterPool = 3,
        DivineJudgment = 4,
        EssenceHarvest = 5,
        ExplosionStars = 6,
        FireBarrier = 7,
        FusionCore = 8,
        HammerStrike = 9,
        HealingSeal = 10,
        HeartOfBattle = 11,
        IonMarker =12,
        IonStrike = 13,
        LaserCannonBarrage =14,
        MagicMissileBarrage =15,
        MeteorStrike=16,
        MineField=17,
        MoltenPillar=18,
        PlasmaBarrier=19,
        PulseGrenade=20,
        RocketBarrage=21,
        SpiritBomb=22,
        StarRays=23,
        StormBeacon=24,
        StormPillar=25,
        SummonStorm=26,
        Volley=27,
        WaterBarrier=28

    }
}
