namespace Hope.Client.Common
{
    /// <summary>
    /// 界面动作编码
    /// </summary>
    public enum NetworkEventCode : byte
    {
        /// <summary>
        /// Starts at 1. Later members count up implicitly, so inserting one shifts every code after
        /// it.
        /// </summary>
        MiniTaskList = 1,   //小任务列表界面
        StoryDialogPanel,   //剧情对话
        NormalDialogPanel,  //常规对话
        MessagePopPanel,    //信息提示对话框
        ActionListPanel,    //功能列表
        NormalPanel,        //常规界面，比如装备详情
        Destination, //目的地

    }
}
