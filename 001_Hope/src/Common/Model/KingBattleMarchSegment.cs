namespace Hope.Common.Model
{
    /// <summary>
    /// Wire codes of KingBattleMarchContract's fields, numbered from 1 in field order.
    /// </summary>
    public enum KingBattleMarchSegment : byte
    {
        Id = 1,

        OwnerId = 2,

        OwnerName = 3,

        FactionName = 4,

        IsGroup = 5,

        AnimalAmount = 6,

        Second = 7,

        Status = 8,

        TotalPower = 9,
    }
}
