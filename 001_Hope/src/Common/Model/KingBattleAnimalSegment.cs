namespace Hope.Common.Model
{
    /// <summary>
    /// Wire codes of KingBattleAnimalContract's fields, numbered from 1 in field order.
    /// </summary>
    public enum KingBattleAnimalSegment : byte
    {
        Id = 1,

        AnimalType = 2,

        Name = 3,

        Star = 4,

        Power = 5,

        Quality = 6,

        Status = 7,
    }
}
