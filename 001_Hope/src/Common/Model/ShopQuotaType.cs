namespace Hope.Common.Model
{
    /// <summary>
    /// Byte-backed purchase limit period; 0 means no limit.
    /// </summary>
    public enum ShopQuotaType : byte
    {
        无限购 = 0,

        日限购 = 1,

        周限购 = 2,

        月限购 = 3,

        终身限购 = 4,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        无限制 = 无限购,
    }
}
