namespace Hope.Common.Model

{
    /// <summary>
    /// Starts at 1, so a default value of 0 has no name.
    /// </summary>
    public enum BattleCamp : byte
    {
        红方 = 1,
        蓝方 = 2,
        平局 = 3,

        /// <summary>
        /// Other names the client uses; each shares the member's value. 策略创作者, the side a replay is
        /// watched from, is the red side that started the battle.
        /// </summary>
        LeftCamp = 红方,
        RightCamp = 蓝方,
        策略创作者 = 红方,
    }
}
