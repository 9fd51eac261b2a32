namespace Hope.Common.Code
{
    /// <summary>
    /// 性别类型
    /// </summary>
    public enum GenderTypeCode : byte
    {
        /// <summary>
        /// Gender codes start at 1, unlike CharactorGender.
        /// </summary>
        男 = 1,
        女 = 2,
        中性 = 3,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        Boy = 男,
        Girl = 女,
    }
}
