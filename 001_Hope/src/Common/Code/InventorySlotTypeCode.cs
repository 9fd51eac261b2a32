/*
 * Byte-backed container codes: bags take 0 to 3 and worn slots take 101 to 111, so among the
 * members a value above 100 marks a worn slot.
 */
namespace Hope.Common.Code
{
    /// <summary>
    /// 道具容器的类型
    /// </summary>
    public enum InventorySlotTypeCode : byte
    {
        待定 = 0,
        默认背包 = 1,
        任务背包 = 2,
        临时背包 = 3,
        衣服 = 101,
        头盔 = 102,
        项链 = 103,
        鞋子 = 104,
        武器 = 105,
        左戒指 = 106,
        右戒指 = 107,
        腰带 = 108,
        披风 = 109,
        挂件 = 110,
        面具 = 111
    }
    
}
