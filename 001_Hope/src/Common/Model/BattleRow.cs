namespace Hope.Common.Model
{
    /// <summary>
    /// Only 1 and 2 are named; 0 has no member.
    /// </summary>
    public enum BattleRow : byte
    {
        前排 = 1,

        后排 = 2,

        /// <summary>
        /// Other names the client uses; each shares the member's value. 八十步 is a row of its own: the
        /// client sends it when an order has no seat picked.
        /// </summary>
        Front = 前排,

        Rear = 后排,

        八十步 = 3,
    }
}
