/*
 * Preset event receivers numbered from 1, so the default value 0 names none.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 事件接收者，预设了一些接收者
    /// </summary>
    public enum EventReceiver
    {
        ItemSubscriber = 1,
        ItemOwner = 2,
    }
}
