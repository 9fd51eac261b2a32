namespace Hope.Common.Model
{
    /// <summary>
    /// Byte field codes 1 to 3 for a faction invitation record.
    /// </summary>
    public enum FactionInvitationCode : byte
    {
        OwnerId = 1,
        FactionId = 2,
        CreatedAt = 3,
    }
}
