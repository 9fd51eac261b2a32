/*
 * Byte city category codes; 州城 is 0, so it is the default.
 */
namespace Hope.Common.Meta.Model
{
    public enum CityCategoryTypeCode : byte
    {
        州城 = 0,

        郡城 = 1,

    }
}
