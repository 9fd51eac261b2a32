namespace Hope.Common.Code
{
    /// <summary>
    /// 值代码: keys of the values in a table update.
    /// </summary>
    public enum ValueCode : byte
    {
        /// <summary>
        /// The entity id, on key 0 as EntityBase.Id is.
        /// </summary>
        Id = 0
    }
}
