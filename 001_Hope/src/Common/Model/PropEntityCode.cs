/*
 * Byte-backed enum naming five prop fields, numbered 1 through 5.
 */
namespace Hope.Common.Model
{
    public enum PropEntityCode : byte
    {
        OwnerId = 1,

        PropTypeId = 2,

        Amount = 3,

        Bind = 4,

        Lock = 5,
    }
}
