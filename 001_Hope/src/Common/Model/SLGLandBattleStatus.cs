namespace Hope.Common.Model
{
    /// <summary>
    /// Byte-backed land battle state with values 0 to 2.
    /// </summary>
    public enum SLGLandBattleStatus : byte
    {
        // 没有军队驻扎
        空闲中 = 0,

         // 军队正在出发的途中
        准备战斗 = 1,
         
        // 军队已经到达，正在战斗中
        战斗中 = 2,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        Safe = 空闲中,
    }   
}
