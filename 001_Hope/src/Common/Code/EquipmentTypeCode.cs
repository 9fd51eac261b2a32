namespace Hope.Common.Code
{
    /// <summary>
    /// 装备类型代码
    /// </summary>
    public enum EquipmentTypeCode : byte
    {
        /// <summary>
        /// Equipment kinds with byte codes 0 to 2.
        /// </summary>
        普通装备=0,
        神兵=1,
        仙器=2
    }
}
