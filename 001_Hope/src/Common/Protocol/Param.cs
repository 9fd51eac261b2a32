namespace Hope.Common.Protocol
{
    /// <summary>
    /// 参数: keys of one on-sale item in the seller's listing reply. Id is the listing's own id on
    /// key 0, as EntityBase.Id is.
    /// </summary>
    public enum Param : byte
    {
        Id = 0,
        PropMetaId = 1,
        Amount = 2,
        PropId = 3
    }
}
