/*
 * Two byte enums: field codes 1 to 14 for a faction battle record, and the three battle states,
 * where 进行中 is 0 and so is the default.
 */
namespace Hope.Common.Model
{
    public enum FactionBattleCode : byte
    {
        OwnerId = 1,
        BattleId = 2,
        BattleStatus = 3,

        FactionId = 4,
        TotalScore = 5,
        RewardPaid = 6,
        FactionName = 7,
        FactionMemberId = 8,
        MemberAmount = 9,

        PlayerName = 10,
        Role = 11,
        AttackAmount = 12,
        CreatedAt = 13,
        UpdatedAt = 14,
    }

    public enum FactionBattleStatus : byte
    {
        进行中 = 0,

        正常结束 = 1,

        异常结束 = 2,
    }

}
