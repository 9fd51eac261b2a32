namespace Hope.Common.Model
{
    /// <summary>
    /// Orders run 1-5; 0 has no member.
    /// </summary>
    public enum BattleUnitOrder : byte
    {
        Order1 = 1,

        Order2 = 2,

        Order3 = 3,

        Order4 = 4,

        Order5 = 5,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        三 = Order3,
    }
}
