namespace Hope.Client.Common
{
    /// <summary>
    /// 人物角色性别
    /// </summary>
    public enum CharactorGender : byte
    {
        /// <summary>
        /// Character gender, zero-based here, unlike GenderTypeCode which starts at 1.
        /// </summary>
        男 = 0,
        女 = 1
    }
}
