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

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        上方 = 上,
        中间 = 中,
    }
}
