/*
 * Byte-backed partner categories numbered 0 to 4, from 普通 to 珍惜神兽.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 伙伴类型
    /// </summary>
    public enum AnimalCategory : byte
    {
        普通=0,
        高级=1,
        特殊=2,
        神兽=3,
        珍惜神兽=4
    }
}
