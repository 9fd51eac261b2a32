namespace Hope.Common.Code
{
    /// <summary>
    /// 客户端战斗类型: what the battle scene is showing. Only the client uses it.
    /// </summary>
    public enum ClientBattleType : byte
    {
        空闲 = 0,
        实时战斗 = 1,
        战斗录像 = 2,
        观战 = 3
    }
}
