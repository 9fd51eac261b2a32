/*
 * Three byte-backed effect ids from 0; DivineJudgment is 0 here, not 4 as in EffectTypeCode.
 */
namespace Hope.Common.Code
{
    /// <summary>
    /// 前端特效类型
    /// </summary>
    public enum EffectTypeId : byte
    {
        DivineJudgment=0,
        ExplosionStars=1,
        MeteorStrike=2
    }
}
