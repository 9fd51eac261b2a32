namespace Hope.Common.Code
{
    /// <summary>
    /// Actions an item offers; parsed by name from the item table and sent by name.
    /// </summary>
    public enum PropMenuCode : byte
    {
        详细信息 = 1,
        删除物品 = 2,
        二次确认删除 = 3,
        装备称号 = 4,
        装备物品 = 5,
        升级物品 = 6,
        出售 = 7,
        查看信息 = 8,
        升级 = 9,
        炼化 = 10,
        注入法力 = 11,
        兑换升级 = 12,
        使用 = 13,
    }
}
