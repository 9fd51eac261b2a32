/*
 * Byte-backed enum of ten red-alert kinds, numbered 1 through 10, with zero unnamed.
 */
namespace Hope.Common.Model
{
    public enum RedAlertType : byte
    {
        打开赞助界面 = 1,

        打开限时礼包 = 2,

        打开超级月卡 = 3,

        打开成长基金 = 4,

        打开每日签到 = 5,

        打开官职界面 = 6,

        打开招募界面 = 7,

        免费十连招募 = 8,

        打开福利基金 = 9,

        打开广告特权 = 10,
    }
}
