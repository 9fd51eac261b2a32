namespace Hope.Common.Code
{
    /// <summary>
    /// 子事件参数: keys of an EventCode.SubEvent event that are not the sub-event's own data.
    /// </summary>
    public enum SubParam : byte
    {
        /// <summary>
        /// The SubEventCode, as a short. Sub-event data use keys from 0 up (101 is the highest read),
        /// so it takes the top key.
        /// </summary>
        SubEventCode = 255
    }
}
