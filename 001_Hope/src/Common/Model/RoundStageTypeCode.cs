namespace Hope.Common.Model
{
    /// <summary>
    /// Round stages run in numeric order from 0 to 5, so comparing stage values by number follows
    /// the order in which a round proceeds.
    /// </summary>
    public enum RoundStageTypeCode : byte
    {
        开始 = 0,

        片头 = 1,

        指令 = 2,

        正片 = 3,

        片尾 = 4,

        结束 = 5,

        /// <summary>
        /// The client's name for the stage that waits for orders; it shares 指令's value.
        /// </summary>
        ActionStage = 指令,
    }
}
