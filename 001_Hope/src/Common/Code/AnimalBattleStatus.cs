namespace Hope.Common.Code
{
    /// <summary>
    /// 伙伴出战状态
    /// </summary>
    public enum AnimalBattleStatus : byte
    {
        /// <summary>
        /// Partner battle status with codes 0 to 2.
        /// </summary>
        出战中 = 0,
        已出战 = 1,
        可出战 = 2,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        Doing = 出战中,
        Done = 已出战,
    }
}
