namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// Byte values 0-4 with no gaps; a default value reads as 名将.
    /// </summary>
    public enum AnimalQualityTypeCode : byte
    {
        名将 = 0,
        神将 = 1,
        稀有神将 = 2,
        封侯神将 = 3,
        仙将 = 4,

        /// <summary>
        /// Other names the client uses; each shares the member's value. Heroic rises to 神将 and 仙将,
        /// Elite to 仙将 only.
        /// </summary>
        普通 = 名将,
        Heroic = 名将,
        Elite = 神将,
        封后 = 封侯神将,
    }
}
