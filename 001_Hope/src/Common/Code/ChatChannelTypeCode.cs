namespace Hope.Common.Code
{
    /// <summary>
    /// 聊天频道类型代码
    /// </summary>
    public enum ChatChannelTypeCode : byte
    {
        /// <summary>
        /// Chat channels. Messages on the system channel are shown on the left side rather than in
        /// the chat window.
        /// </summary>
        系统 = 0,  //如果是系统频道，则显示在左侧，而不是聊天窗口
        当前 = 1,
        世界 = 2,
        队伍 = 3,
        帮派 = 4,
        综合 = 5,
        跨服 = 6,
        好友 = 7
    }
}
