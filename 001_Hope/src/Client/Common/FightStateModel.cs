namespace Hope.Client.Common
{
    /// <summary>
    /// 战斗状态数据
    /// </summary>
    public class FightStateModel
    {
        /// <summary>
        /// Flags whether a battle is in progress, alongside its timer, round and status.
        /// </summary>
        private bool isFighting;
        /// <summary>
        /// 战斗计时器
        /// </summary>
        private int timer;
        /// <summary>
        /// 当前回合
        /// </summary>
        private int round;
        /// <summary>
        /// 当前状态
        /// </summary>
        private FightStatusEnum status;
    }
}
