/*
 * Byte keys for battle event parameters, implicitly numbered from 0, so Code is 0 and Readonly is
 * 8.
 */
namespace Hope.Common.Code
{
    /// <summary>
    /// 战斗相关事件参数代码
    /// </summary>
    public enum BattleEventParameterCode : byte
    {
        Code,
        BattleStage,//状态
        RoundStage,//回合状态
        Camp,
        Round,
        Timer,
        BattleUnits,
        Video,

        Readonly
    }
}
