/*
 * Byte-backed enum naming eight friend fields, numbered 1 through 8, with no member at zero.
 */
namespace Hope.Common.Model
{
    public enum FriendEntityCode : byte
    {
        OwnerId = 1,

        FriendId = 2,

        CharacterId = 3,

        Name = 4,

        Level = 5,

        UnReadMessageCount = 6,

        CreatedAt = 7,

        IsOnline = 8,
    }
}
