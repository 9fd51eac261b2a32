namespace Hope.Client.Common
{
    /// <summary>
    /// 物体类型
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// Distinguishes avatar objects from bot objects.
        /// </summary>
        Avatar=0,
        Bot=1
    }
}
