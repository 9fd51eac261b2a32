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
        好友 = 7,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        世界频道 = 世界,
        当前频道 = 当前,
        系统频道 = 系统,
        综合频道 = 综合,
    }
}
