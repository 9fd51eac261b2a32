namespace Hope.Common.Model
{
    /// <summary>
    /// Wire codes of FactionEventLogEntity's fields, numbered from 1 in field order.
    /// </summary>
    public enum FactionEventLogEntitySegment : byte
    {
        FactionId = 1,

        Content = 2,

        CreatedAt = 3,

        UpdatedAt = 4,
    }
}
