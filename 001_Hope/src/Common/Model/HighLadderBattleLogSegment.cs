namespace Hope.Common.Model
{
    /// <summary>
    /// Wire codes of HighLadderBattleLogContract's fields, numbered from 1 in field order.
    /// </summary>
    public enum HighLadderBattleLogSegment : byte
    {
        BattleId = 1,

        CreatedAt = 2,

        ServerName = 3,

        PlayerName = 4,

        Section = 5,

        IsWin = 6,

        Level = 7,

        Stage = 8,
    }
}
