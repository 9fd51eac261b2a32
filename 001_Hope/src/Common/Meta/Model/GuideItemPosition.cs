namespace Hope.Common.Meta.Model

{
    /// <summary>
    /// Byte values 0-2; a default value reads as 上.
    /// </summary>
    public enum GuideItemPosition : byte
    {
        上 = 0,
        中 = 1,
        下 = 2,
    }
}
