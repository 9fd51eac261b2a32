/*
 * Four byte-backed races, numbered 0 to 3 in declared order.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 人物角色种族
    /// </summary>
    public enum CharactorRace : byte
    {
        飘渺宗 = 0,
        青丘宗 = 1,
        碧落宗 = 2,
        九幽宗 = 3
    }
}
