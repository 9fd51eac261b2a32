/*
 * Byte-backed enum of player statuses; 正常 is zero, so an unset default reads as 正常.
 */
namespace Hope.Common.Protocol
{
    public enum PlayerStatus : byte
    {
        正常 = 0,

        禁用 = 1,

        审核中 = 2,

        审核拒绝 = 3,

        审核忽略 = 4,
    }
}
