namespace Hope.Common.Model
{
    /// <summary>
    /// Wire codes of FactionMemberRankContract's fields, numbered from 1 in field order.
    /// </summary>
    public enum FactionMemberRankContractSegment : byte
    {
        Rank = 1,

        PlayerName = 2,

        Role = 3,

        TotalScore = 4,
    }
}
