namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// 空闲中 is 0, so an unset status reads as 空闲中.
    /// </summary>
    public enum CityStatus : byte
    {
        空闲中 = 0,

        战斗中 = 1,

        /// <summary>
        /// Other names the client uses; each shares the member's value. 备战中 counts down to the next
        /// battle while the city is idle.
        /// </summary>
        备战中 = 空闲中,
        开战中 = 战斗中,

    }

}
