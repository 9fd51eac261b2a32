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
    }
}
