namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// Only 0 and 101 are named; values 1-100 have no member.
    /// </summary>
    public enum VirtualActivityType : byte
    {
        Nil = 0,
        师徒系统 = 101,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        无 = Nil,
    }

}
