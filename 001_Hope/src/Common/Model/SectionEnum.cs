/*
 * Byte-backed enum of five sections, ordered from 黑铁 at zero to 钻石 at 4.
 */
namespace Hope.Common.Model
{
    public enum SectionEnum : byte
    {
        黑铁 = 0,

        青铜 = 1,

        白银 = 2,

        黄金 = 3,

        钻石 = 4,
    }
}
