namespace Hope.Client.Common
{
    /// <summary>
    /// 工作人操作代码
    /// </summary>
    public enum WorkManOperationCode
    {
        /// <summary>
        /// Codes 1 and 2 are login and enter game. Shop, item, character and summon operations use
        /// 100 and up.
        /// </summary>
        认证 = 1,
        进入游戏 = 2,
        商店_列表=100,           //商店：列表
        商店_购买=101,           //商店：购买

        背包_道具列表=102,      //背包-道具列表

        道具_详情=103,           //道具：详情
        道具_丢弃=104,           //道具：丢弃
        道具_装备=105,           //道具: 装备或使用
        道具_卸下=106,          //道具: 卸下
        道具_使用=107,           //道具:无法装备的，使用
        道具_炼化=108,           //道具:炼化

        道具_升级=109,          //道具：升级
        道具_摆摊=110,           //道具：摆摊
        
        角色_详情=111,          //角色：详情
        角色_加点=112,          //角色：加点
        角色_学习技能=113,      //角色：学习技能
        


        召唤兽_列表=114,          //召唤兽列表


    }
}
