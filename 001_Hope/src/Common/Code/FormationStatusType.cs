namespace Hope.Common.Code
{
    /// <summary>
    /// 部队状态类型: sent as a byte with a march retreat.
    /// </summary>
    public enum FormationStatusType : byte
    {
        金币 = 1
    }
}
