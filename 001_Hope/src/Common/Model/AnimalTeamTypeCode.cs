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

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        一号阵容 = 阵容一,
        二号阵容 = 阵容二,
    }
}
