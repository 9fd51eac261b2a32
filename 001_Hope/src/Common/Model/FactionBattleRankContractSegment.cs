namespace Hope.Common.Model
{
    /// <summary>
    /// Wire codes of FactionBattleRankContract's fields, numbered from 1 in field order.
    /// </summary>
    public enum FactionBattleRankContractSegment : byte
    {
        Rank = 1,

        FactionName = 2,

        MemberAmount = 3,

        TotalScore = 4,
    }
}
