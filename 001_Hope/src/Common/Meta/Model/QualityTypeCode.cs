namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// 白色 is 0 and the default; 其他 takes the last value, 4.
    /// </summary>
    public enum QualityTypeCode : byte
    {
        白色 = 0,
        蓝色 = 1,
        红色 = 2,
        金色 = 3,
        其他 = 4,

        /// <summary>
        /// The client's empty item slot: no quality at all.
        /// </summary>
        None = 5,
    }
}
