namespace Hope.Client.Common
{
    /// <summary>
    /// 工作人事件代码
    /// </summary>
    public enum WorkManEventCode
    {
        /// <summary>
        /// Codes 0 and 1 are messages and action lists. Codes from 100 up are data updates.
        /// </summary>
        消息 = 0,
        行为列表 = 1,
        更新实体 = 100,
        更新数据源 = 101,
        更新用户基础数据 = 102, //用户数据（角色类型 银币等）变化
        更新召唤兽列表 = 103 //召唤兽列表数据变化

    }
}
