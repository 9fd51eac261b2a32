namespace Assets.Scripts.视图
{
    /// <summary>
    /// 消息样式: how a battle text pops up; stored under key 2 of the message dictionary.
    /// </summary>
    public enum ClientMessageStyle : byte
    {
        普通喊话 = 0,
        轻度缩放 = 1,
        重度缩放 = 2
    }
}
