namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// Byte reward claim states 0 to 2; 未达到 is the default value.
    /// </summary>
    public enum TotalPayItemStatus : byte
    {
        未达到 = 0,

        可领取 = 1,

        已领取 = 2,
    }

}
