namespace Hope.Common.Code
{
    /// <summary>
    /// Byte codes 0-6; a default value reads as Character.
    /// </summary>
    public enum TableTypeCode : byte
    {
        Character = 0,
        Prop = 1,
        Animal = 2,
        Buddy = 3,
        Friend = 4,
        TaskBar = 5,
        Activity = 6,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        Player = Character,
        PlayerEntity = Character,
        任务栏 = TaskBar,
        活动 = Activity,
    }
}
