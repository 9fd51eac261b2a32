namespace Hope.Common.Code
{
    /// <summary>
    /// 渠道类型编码
    /// </summary>
    public enum ChannelType : byte
    {
        /// <summary>
        /// Distribution channels with byte codes 0 to 10.
        /// </summary>
        TAPTAP = 0,
        官方版 = 1,
        应用宝 = 2,
        好游快爆 = 3,
        虫虫助手 = 4,
        小米 = 5,
        游戏盒4399 = 6,
        光环助手 = 7,
        OPPO = 8,
        VIVO = 9,
        苹果版 = 10,

        /// <summary>
        /// Other names the client uses; each shares the member's value. 微信 is a channel of its own.
        /// </summary>
        Official = 官方版,
        官网 = 官方版,
        微信 = 11
    }

}
