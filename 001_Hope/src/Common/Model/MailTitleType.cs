/*
 * Byte-backed enum of mail title kinds, with 未知 at zero as the default.
 */
namespace Hope.Common.Model
{
    public enum MailTitleType : byte
    {
        未知 = 0,

        管理员奖励 = 1,

        支票兑换成功 = 2,
    }
}
