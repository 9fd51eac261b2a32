namespace Hope.Common.Model
{
    /// <summary>
    /// Byte-backed tile content; 0 means an empty tile.
    /// </summary>
    public enum SLGResourceType : byte
    {
        空地 = 0,

        城堡 = 1,

        // 铁矿
        精铁 = 2,

        木材 = 3,

        // 粮食
        粮食 = 4,

        矿石 = 5,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        Empty = 空地,
        Castle = 城堡,
        Food = 粮食,
    }
}
