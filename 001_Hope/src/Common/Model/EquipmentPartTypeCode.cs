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
    }

}
