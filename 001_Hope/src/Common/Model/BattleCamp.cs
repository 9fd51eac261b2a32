namespace Hope.Common.Model

{
    /// <summary>
    /// Starts at 1, so a default value of 0 has no name.
    /// </summary>
    public enum BattleCamp : byte
    {
        红方 = 1,
        蓝方 = 2,
        平局 = 3,
    }
}
