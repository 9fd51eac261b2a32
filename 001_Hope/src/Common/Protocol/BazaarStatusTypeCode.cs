namespace Hope.Common.Protocol
{
    /// <summary>
    /// Byte-backed listing lifecycle; 0 is the state before deduction, and values 1 to 6 follow it.
    /// </summary>
    public enum BazaarStatusTypeCode : byte
    {
        待扣除 = 0,

        排队中 = 1,

        已上架 = 2,

        已售罄 = 3,

        已下架 = 4,

        已关闭 = 5,

        强制关闭 = 6,

        /// <summary>
        /// The client's empty market stall, before anything is listed on it.
        /// </summary>

        未开启 = 7,
    }
}
