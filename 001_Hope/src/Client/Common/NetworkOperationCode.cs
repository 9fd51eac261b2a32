namespace Hope.Client.Common
{
    public enum NetworkOperationCode : byte
    {
        /// <summary>
        /// Starts at 1 and the rest are implicit. Reordering members changes the codes sent between
        /// client and server.
        /// </summary>
        DailyActivityList = 1,  //日常活动列表
        ActivityDetail, //日常活动详情
        WeeklyActivityList, //周常
        ActivityInvoke,     //调用活动
        NpcReached,         //到达NPC
        MiniTaskInvoke, //调用小任务
        MiniTaskList, //小任务列表
        Pathfinding, //寻路
        NpcActionInvoke, //NPC会话ID
        PlayerInfo, //角色信息
        AnimalList, //召唤兽列表
        AnimalDetail, //召唤兽详情
        PropList,   //道具列表
        PropDetail, //道具详情
        PropButtonInvoke,   //道具按钮动作
        PropShop,  //道具商店窗口
        


    }
}
