namespace Hope.Common.Code
{
    /// <summary>
    /// 参数键代码: keys of the map-load sub-event. The map number is on key 1, where the other
    /// map-load listeners read it.
    /// </summary>
    public enum ParameterKeyCode : byte
    {
        MapId = 1,
        Position = 2
    }
}
