namespace Hope.Common.Code
{
    /// <summary>
    /// 网络数据代码: keys of an entity serialized by NetworkDataContract.
    /// </summary>
    public enum NetworkDataCode : byte
    {
        /// <summary>
        /// EntityBase.Id is written under key 0.
        /// </summary>
        EntityId = 0
    }
}
