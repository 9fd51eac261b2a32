/*
 * Byte-backed enum naming five title fields, numbered 1 through 5.
 */
namespace Hope.Common.Model
{
    public enum TitleEntityCode : byte
    {
        OwnerId = 1,

        Title = 2,

        Content = 3,

        Active = 4,

        TypeId = 5,
    }
}
