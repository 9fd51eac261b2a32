/*
 * Ten byte-backed battle slots: F1 to F5 are 0 to 4, and B1 to B5 are 5 to 9.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 战斗方位置
    /// </summary>
    public enum FightPosition : byte
    {
        F1 = 0,
        F2 = 1,
        F3 = 2,
        F4 = 3,
        F5 = 4,
        B1 = 5,
        B2 = 6,
        B3 = 7,
        B4 = 8,
        B5 = 9,
    }
}
