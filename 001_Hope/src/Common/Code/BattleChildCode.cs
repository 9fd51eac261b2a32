namespace Hope.Common.Code
{
    /// <summary>
    /// 战斗子记录代码: keys of one record of a battle video. The record is then handed to the
    /// behaviour it names, which reads the same key as BattleParameterCode.BehaviorType.
    /// </summary>
    public enum BattleChildCode : byte
    {
        ActionType = (byte)BattleParameterCode.BehaviorType
    }
}
