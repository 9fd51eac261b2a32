namespace Hope.Common.Code
{
    /// <summary>
    /// 操作菜单代码: the actions of a player pop-up menu. The server lists them as shorts, the menu
    /// shows each member's name, and the chosen code goes back as the OperationEventCode with the
    /// player's id, so each member shares its request's code. Codes the enum does not define are
    /// left out of the menu.
    /// </summary>
    public enum OperationMenuCode : short
    {
        好友_申请 = (short)OperationEventCode.好友_申请,
        申请入队 = (short)OperationEventCode.申请入队
    }
}
