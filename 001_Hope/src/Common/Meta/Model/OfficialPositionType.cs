namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// 正面 is 0, so a default value reads as 正面.
    /// </summary>
    public enum OfficialPositionType : byte
    {
        正面 = 0,

        负面 = 1,

        国王 = 2,
    }
}
