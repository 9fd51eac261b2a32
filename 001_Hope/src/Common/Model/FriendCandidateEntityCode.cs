namespace Hope.Common.Model
{
    /// <summary>
    /// Byte field codes 1 to 6 for a friend candidate record.
    /// </summary>
    public enum FriendCandidateEntityCode : byte
    {
        OwnerId = 1,
        CandidateId = 2,
        CharacterId = 3,
        Name = 4,
        Level = 5,
        CreatedAt = 6,
    }
}
