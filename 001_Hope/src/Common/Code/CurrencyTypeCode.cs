namespace Hope.Common.Code
{
    /// <summary>
    /// 货币类型代码
    /// </summary>
    public enum CurrencyTypeCode : byte
    {
        /// <summary>
        /// Server currency codes. Values 7 to 14 are unused. Code 15 appears only in chat.
        /// </summary>
        银币 = 1,
        玉石 = 2,
        元宝 = 3,
        体力 = 4,
        帮贡 = 5,
        帮战积分 = 6,
        荣誉勋章 = 15,//这个不当做货币，只是在聊天时才有
        虚拟元宝 = 16,
        水晶 = 17,
        广告积分 = 18,

        /// <summary>
        /// Other names the client uses; each shares the member's value. The balance reply keys each
        /// currency by this value (1, 3, 16, 17, 18).
        /// </summary>
        金币 = 银币,
        现金点券 = 元宝,
        战勋 = 荣誉勋章,
        战圣币 = 虚拟元宝,
        红宝石 = 水晶,
        威望 = 广告积分
    }

}
