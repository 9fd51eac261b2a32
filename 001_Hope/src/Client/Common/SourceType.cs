/*
 * Byte-backed data source kinds, each named after a view model, numbered 0 to 6.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 数据源类型
    /// </summary>
    public enum SourceType : byte
    {
        PropInventoryViewModel=0,
        ActivityViewModel=1,
        AnimalViewModel=2,
        FightViewModel=3,
        PlayerViewModel=4,
        ShopInventoryViewModel=5,
        TaskViewModel=6
    }
}
