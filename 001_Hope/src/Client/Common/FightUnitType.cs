namespace Hope.Client.Common
{
    /// <summary>
    /// 战斗单位类型
    /// </summary>
    public enum FightUnitType : byte
    {
        /// <summary>
        /// Kinds of battle unit: system AI, player or summon.
        /// </summary>
        AI=0,       //系统AI
        玩家=1,
        召唤兽=2
    }
}
