namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// Only 0 and 101 are named; values 1-100 have no member.
    /// </summary>
    public enum VirtualActivityType : byte
    {
        Nil = 0,
        师徒系统 = 101,
    }

}
