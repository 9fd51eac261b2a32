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

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value. 无 and 没有
        /// stand for no country, which is 中立.
        /// </summary>
        Wei = 魏,
        Shu = 蜀,
        Wu = 吴,
        Other = 群,
        群雄 = 群,
        无 = 中立,
        没有 = 中立,
    }
}
