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
    }
}
