namespace Hope.Common.Model
{
    /// <summary>
    /// Wire codes of PlayerBaseInfo's fields, numbered from 1 in field order.
    /// </summary>
    public enum PlayerBaseInfoSegment : byte
    {
        PlayerId = 1,

        PlayerName = 2,

        FactionName = 3,

        Level = 4,

        ModelId = 5,
    }
}
