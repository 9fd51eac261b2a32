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

    }

}
