/*
 * Byte transaction codes: 未知 is 0, three kinds take 101 to 103, the rest take 201 to 209.
 */
namespace Hope.Common.Code
{
    public enum TransactionTypeCode : byte
    {
        未知 = 0,
        系统赠送 = 101,
        兑换支票 = 102,
        市场提现 = 103,

        系统扣除 = 201,

        制作支票 = 202,
        市场购物 = 203,
        商店购物 = 204,
        天梯赛买次数 = 205,
        广告浏览 = 206,
        任务产出 = 207,
        抽奖 = 208,
        抽奖_得奖 = 209,
    }
}
