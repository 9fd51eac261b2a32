/*
 * Byte-backed partner type codes; only two members, valued 0 and 1.
 */
namespace Hope.Common.Code
{
    /// <summary>
    /// 伙伴类型
    /// </summary>
    public enum AnimalTypeCode : byte
    {
        黄金兽1 = 0,
        黄金兽2 = 1,
    }
}
