namespace Hope.Common.Code
{
    /// <summary>
    /// 子参数代码: the player's own rank and score in the league entrant reply, beside
    /// ParameterCode.LeagueRemainCnt and ParameterCode.List.
    /// </summary>
    public enum SubParameterCode : byte
    {
        Rank = 1,
        Score = 2
    }
}
