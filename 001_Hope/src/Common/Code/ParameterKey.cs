namespace Hope.Common.Code
{
    /// <summary>
    /// 参数键: keys of the map-load and selected-item events that the shop views read. The map number
    /// is on key 1 of the map load; the item id and amount are on keys 1 and 2 of the selection, as
    /// the other shop views read them.
    /// </summary>
    public enum ParameterKey : byte
    {
        地图编号 = 1,
        ID = 1,
        数量 = 2
    }
}
