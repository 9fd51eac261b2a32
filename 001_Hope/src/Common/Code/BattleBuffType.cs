namespace Hope.Common.Code
{
    /// <summary>
    /// 战斗中状态类型
    /// </summary>
    public enum BattleBuffType : byte
    {
        /// <summary>
        /// Starts at 1. Later buffs count up implicitly, so reordering them changes their codes.
        /// </summary>
        混乱 = 1,
        中毒,
        昏睡,
        加速,

        加攻,
        加防,
        封印,
        眩晕,
        灼烧,
        减速,
        魅惑,
        流血,
        破防,
        嘲讽,
        冲锋
    }
}
