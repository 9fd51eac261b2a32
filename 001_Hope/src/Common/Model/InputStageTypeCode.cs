namespace Hope.Common.Model
{
    /// <summary>
    /// Byte-backed input stage; the values 0 to 2 are exchanged as numbers, so their order must not
    /// change.
    /// </summary>
    public enum InputStageTypeCode : byte
    {
        Ready = 0,

        Character = 1,

        Animal = 2,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        人物 = Character,
        武将 = Animal,
        SingleMode = Character,
        TeamMode = Animal,
    }
}
