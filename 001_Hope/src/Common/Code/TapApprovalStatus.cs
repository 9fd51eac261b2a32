namespace Hope.Common.Code
{
    /// <summary>
    /// Short-backed approval codes; 待审核 is 0, so an unset value reads as it.
    /// </summary>
    public enum TapApprovalStatus : short
    {
        待审核 = 0,
        批准 = 1,
        拒绝 = 2,
    }
}
