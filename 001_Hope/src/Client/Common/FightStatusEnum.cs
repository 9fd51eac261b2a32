/*
 * Byte-backed battle states, numbered 0 to 3 in declared order.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 战斗状态
    /// </summary>
    public enum FightStatusEnum : byte
    {
        战斗开始 = 0,
        等待指令 = 1,
        表演中 = 2,
        战斗结束 = 3
    }
}
