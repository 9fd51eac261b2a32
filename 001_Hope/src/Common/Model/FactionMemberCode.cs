namespace Hope.Common.Model
{
    /// <summary>
    /// Byte field codes 1 through 17 for a faction member record, and FactionRoleType, whose 帮主 is
    /// 0 and is therefore the default role of an unset value.
    /// </summary>
    public enum FactionMemberCode : byte
    {
        FactionId = 1,
        Role = 2,
        Contribution = 3,
        ParticipationTimes = 4, 
        TotalScore = 5,
        SingleMaxScore = 6,
        BattleWinAmount = 7,
        BattleFailAmount = 8,
        CreatedAt = 9,
        UpdatedAt = 10,

        PlayerName = 11,
        Level = 12, 
        Race = 13,
        OfflineMinutes = 14,

        KingBattleScore = 15,

        Stage = 16,

        LastLoginAt = 17,
    }
    public enum FactionRoleType : byte
    {
        帮主 = 0,

        副帮主 = 1,

        精英 = 2,

        成员 = 3,
    }
}
