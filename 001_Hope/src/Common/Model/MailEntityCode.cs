/*
 * Byte-backed enum naming twelve mail fields, numbered 1 through 12. No member has the value zero,
 * so default(MailEntityCode) matches no name.
 */
namespace Hope.Common.Model
{
    public enum MailEntityCode : byte
    {
        OwnerId = 1,

        Title = 2,

        Content = 3,

        Props = 4,

        IsRead = 5,

        IsReceived = 6,

        CreatedAt = 7,

        UpdatedAt = 8,

        BattleId = 9,

        AdminPlayerId = 10,

        AdminReason = 11,

        CheckCode = 12,
    }
}
