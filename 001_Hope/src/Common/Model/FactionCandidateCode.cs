namespace Hope.Common.Model
{
    /// <summary>
    /// Byte field codes 1 to 6 for a faction candidate record.
    /// </summary>
    public enum FactionCandidateCode : byte
    {
        OwnerId = 1,
        PlayerName = 2,
        PlayerLevel = 3,
        PlayerRace = 4,
        FactionId = 5,
        CreatedAt = 6,
    }
}
