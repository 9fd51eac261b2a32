namespace Hope.Common.Code
{
    public enum FightEventCode : byte
    {
        /// <summary>
        /// Battle event codes. Most values are explicit.
        /// </summary>
        BattleStart=0,//战斗开始（相关于BattleStart状态）
        BattleEnd=1,//战斗结束（相关于BattleEnd状态）
        PreviewVideo=3,
        FormalVideo=2,
        BattleInit=4,//战斗初始化
        RoundStart=5,//大回合开始
        RoundEnd=6,
        PlayerInput=7,
        AnimalInput=8,//宠物输入
        BattleStage=9,
        RoundStage=10,//回合状态变化
        InputStage=11,//输入状态
        BattleUnits=12,//战斗单位列表
        BattleVideo=13,//战斗录像

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        战斗开始=BattleStart,
        战斗结束=BattleEnd,
        下阶段提示回合开始=RoundStage,
        下阶段提示输入=InputStage,
        全量战斗属性=BattleUnits,
        战斗录像=BattleVideo
    }
}
