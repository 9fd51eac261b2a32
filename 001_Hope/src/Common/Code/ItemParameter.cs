namespace Hope.Common.Code
{
    /// <summary>
    /// 条目参数: keys of one entry in the ad-privilege list.
    /// </summary>
    public enum ItemParameter : byte
    {
        Id = 1,
        Name = 2,
        Icon = 3,
        Status = 4//TotalPayItemStatus
    }
}
