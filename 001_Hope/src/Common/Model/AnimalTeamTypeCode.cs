namespace Hope.Common.Model
{
    /// <summary>
    /// Nil is 0 and the default; the two lineups are 1 and 2.
    /// </summary>
    public enum AnimalTeamTypeCode : byte
    {
        Nil = 0,
        阵容一 = 1,
        阵容二 = 2,
    }
}
