namespace Hope.Client.Common
{
    /// <summary>
    /// 战斗阵营
    /// </summary>
    public enum FightCampEnum : byte
    {
        /// <summary>
        /// The two battle sides, red 0 and blue 1.
        /// </summary>
        红方 = 0,
        蓝方 = 1
    }

}
