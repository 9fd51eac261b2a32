namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// 空闲中 is 0, so an unset status reads as 空闲中.
    /// </summary>
    public enum CityAnimalStatus : byte
    {
        空闲中 = 0,
        进攻中 = 1,
        返回中 = 2,
        已抵达 = 3,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        空闲 = 空闲中,
        等待中 = 空闲中,
        行军去 = 进攻中,
        行军中 = 进攻中,
        回城 = 返回中,
        屯扎 = 已抵达,
        备战中 = 已抵达,

    }

}
