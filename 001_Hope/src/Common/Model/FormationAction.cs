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
    }
}
