namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// 空闲中 is 0, so an unset status reads as 空闲中.
    /// </summary>
    public enum CityStatus : byte
    {
        空闲中 = 0,

        战斗中 = 1,

    }

}
