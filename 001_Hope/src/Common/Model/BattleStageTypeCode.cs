namespace Hope.Common.Model
{
    /// <summary>
    /// Byte battle stage codes; 准备中 is 0, the default value.
    /// </summary>
    public enum BattleStageTypeCode : byte
    {
        准备中 =  0,
        开始 =  1,
        结束 = 2,
    }
}
