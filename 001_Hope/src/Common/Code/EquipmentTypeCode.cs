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
        仙器=2,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value. 无 shows the
        /// plain equipment with no 神兵 or 仙器 on it.
        /// </summary>
        SB = 神兵,
        XQ = 仙器,
        普通 = 普通装备,
        无 = 普通装备,
    }
}
