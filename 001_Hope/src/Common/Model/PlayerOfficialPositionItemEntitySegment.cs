namespace Hope.Common.Model
{
    /// <summary>
    /// Wire codes of PlayerOfficialPositionItemEntity's fields, numbered from 1 in field order.
    /// </summary>
    public enum PlayerOfficialPositionItemEntitySegment : byte
    {
        KingOrder = 1,

        PlayerId = 2,

        PlayerName = 3,

        FactionName = 4,

        Level = 5,

        Power = 6,

        PositionId = 7,

        ModelId = 8,

        BattleId = 9,
    }
}
