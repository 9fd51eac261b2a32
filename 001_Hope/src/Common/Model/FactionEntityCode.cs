namespace Hope.Common.Model

{
    /// <summary>
    /// Byte field codes 1 through 17 for a faction record, with no gaps; none is 0, so a default
    /// value matches no field.
    /// </summary>
    public enum FactionEntityCode : byte
    {
        Number = 1,
        Name = 2,
        Level = 3,

        Announcement = 4,
        JoinedAmount = 5,
        MaxAmount = 6,
        Contribution = 7,
        LeaderId = 8,
        Money = 9,
        CreatedAt = 10,
        UpdatedAt = 11,
        LeaderName = 12,
        Cost = 13,

        FactionBattleScore = 14,
        KingScore = 15,

        ShortName = 16,

        AutoReceive = 17,
    }
}
