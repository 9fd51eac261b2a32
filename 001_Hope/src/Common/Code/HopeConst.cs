namespace Hope.Common.Code
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class HopeConst
    {
        /// <summary>
        /// Keys of one item in an opened container's list.
        /// </summary>
        public enum OpenContainer : byte
        {
            Id = 0,
            Mid = 1,
            Amount = 2
        }
    }
}
