/*
 * Byte-backed inventory container kinds numbered from 1; the equipment slots take 3 to 7 in the
 * order noted inline.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 道具容器的类型
    /// </summary>
    public enum InventorySlotType : byte
    {
        默认 = 1,
        临时 = 2,
        帽子=3,         //顺序与图片平台保持一致
        衣服=4,
        武器=5,
        鞋子=6,
        项链=7,
        
    }
}
