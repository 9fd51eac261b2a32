namespace Hope.Common.Model
{
    /// <summary>
    /// Byte-backed battle state with values 0 to 8; stored and sent as the number, so existing
    /// values must keep their meaning.
    /// </summary>
    public enum KingBattleStatus : byte
    {
        空闲中 = 0,

        防守中 = 1,

        进攻中 = 2,

        等待进攻 = 3,

        行军途中 = 4,

        返回途中 = 5,

        集结途中 = 6,

        集结中 = 7,

        集结抵达 = 8,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        准备中 = 集结途中,
    }
}
