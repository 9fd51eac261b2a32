/*
 * Byte-backed enum of twelve VIP ranks, numbered 1 through 12, with no member at zero.
 */
namespace Hope.Common.Model
{
    public enum VIPType : byte
    {
        布衣 = 1,

        县令 = 2,

        太守 = 3,

        太尉 = 4,

        大将军 = 5,

        大司马 = 6,

        太傅 = 7,

        丞相 = 8,

        蜀王 = 9,

        吴王 = 10,

        魏王 = 11,

        帝王 = 12,
    }
}
