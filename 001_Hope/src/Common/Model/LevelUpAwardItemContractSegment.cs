namespace Hope.Common.Model
{
    /// <summary>
    /// Wire codes of LevelUpAwardItemContract's fields, numbered from 1 in field order.
    /// </summary>
    public enum LevelUpAwardItemContractSegment : byte
    {
        Level = 1,

        Crystal = 2,

        Status = 3,
    }
}
