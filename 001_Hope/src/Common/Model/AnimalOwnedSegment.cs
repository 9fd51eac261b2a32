namespace Hope.Common.Model
{
    /// <summary>
    /// Wire codes of AnimalRandomSpellEntity's fields, numbered from 1 in field order.
    /// </summary>
    public enum AnimalOwnedSegment : byte
    {
        UnSavedSpellList = 1,

        PropList = 2,
    }
}
