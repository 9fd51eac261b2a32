namespace Hope.Client.Common
{
    /// <summary>
    /// 数据源
    /// </summary>
    public enum DataSourceEnum : byte
    {
        /// <summary>
        /// Chooses whether item data comes from the player or the shop.
        /// </summary>
        PlayerSource = 0,   //个人
        ShopSource = 1      //商店
    }
}
