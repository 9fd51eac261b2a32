namespace Hope.Common.Code
{
    /// <summary>
    /// Short-backed post status codes; 待处理 is 0, so an unset value reads as it.
    /// </summary>
    public enum TapPostStatus : short
    {
        待处理 = 0,
        处理完成 = 1,
        初始失败 = 2,
    }
}
