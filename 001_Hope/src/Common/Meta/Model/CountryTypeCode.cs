namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// 中立 is 0, so an unset country reads as 中立.
    /// </summary>
    public enum CountryTypeCode : byte
    {
        中立 = 0,
        魏 = 1,
        蜀 = 2,
        吴 = 3,
        群 = 4,
    }
}
