namespace Hope.Common.Code
{
    /// <summary>
    /// 联赛成员参数代码: keys of one entrant in the league entrant list. Id is the entry's own id on
    /// key 0, as EntityBase.Id is.
    /// </summary>
    public enum LeagueMemberParameterCode : byte
    {
        Id = 0,
        ActorId = 1,
        ActorName = 2,
        FactionName = 3,
        PlayerLevel = 4,
        Season = 5,
        Rank = 6,
        Score = 7
    }
}
