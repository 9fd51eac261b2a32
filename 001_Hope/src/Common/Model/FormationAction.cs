namespace Hope.Common.Model
{
    /// <summary>
    /// 采集 is 0, so an unset action reads as 采集.
    /// </summary>
    public enum FormationAction : byte
    {
        采集 = 0,
        侦查 = 1,
        攻击 = 2,
        集结 = 3,
        协防 = 4,

        /// <summary>
        /// Other names the client uses; each shares the member's value. Relocate (recall) and Return
        /// are march commands of their own.
        /// </summary>
        Battle = 攻击,
        Collect = 采集,
        Spy = 侦查,
        Relocate = 5,
        Return = 6,
    }
}
