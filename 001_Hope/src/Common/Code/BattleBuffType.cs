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
        冲锋,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        攻击正增益 = 加攻,
        防御正增益 = 加防,
        速度增加 = 加速,
        速度下降 = 减速
    }
}
