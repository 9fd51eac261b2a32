namespace Hope.Common.Code
{
    /// <summary>
    /// Where an item can be got; parsed by name from the item table's activity and NPC sources, and sent as a byte.
    /// </summary>
    public enum PropFromCode : byte
    {
        商城购买 = 1,
        招募 = 2,
        抽奖 = 3,
        藏宝图 = 4,
        挑战神将 = 5,
    }
}
