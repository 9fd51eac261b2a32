namespace Hope.Common.Model
{
    /// <summary>
    /// Nil is 6, not 0, so a default value of 0 is not Nil and has no name.
    /// </summary>
    public enum EquipmentPartTypeCode : byte
    {
        武器 = 1,

        项链 = 2,

        衣服 = 3,

        护腿 = 4,

        靴子 = 5,

        Nil = 6,

        /// <summary>
        /// Names the client's equipment views skip when they list every part; they stand for Nil, so
        /// each view lists the five slots.
        /// </summary>
        None = Nil,

        __MAX_NUM = Nil,

        五行神纹 = Nil,

        坐骑 = Nil,

        宠物 = Nil,
    }

}
