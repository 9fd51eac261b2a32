namespace Hope.Common.Model
{
    /// <summary>
    /// Byte-backed building work state with values 0 to 3.
    /// </summary>
    public enum SLGWorkingStatus : byte
    {
        空闲中 = 0,

        升级中 = 1,

        生产中 = 2,

        待领取 = 3
    }
}
