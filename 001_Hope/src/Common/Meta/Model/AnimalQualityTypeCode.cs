namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// Byte values 0-4 with no gaps; a default value reads as 名将.
    /// </summary>
    public enum AnimalQualityTypeCode : byte
    {
        名将 = 0,
        神将 = 1,
        稀有神将 = 2,
        封侯神将 = 3,
        仙将 = 4,
    }
}
