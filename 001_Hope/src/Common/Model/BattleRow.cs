namespace Hope.Common.Model
{
    /// <summary>
    /// Only 1 and 2 are named; 0 has no member.
    /// </summary>
    public enum BattleRow : byte
    {
        前排 = 1,

        后排 = 2,
    }
}
