namespace Hope.Common.Code
{
    /// <summary>
    /// 道具代码: keys of a serialized PropEntity, the same as PropEntityCode.
    /// </summary>
    public enum PropCode : byte
    {
        PropTypeId = (byte)Hope.Common.Model.PropEntityCode.PropTypeId
    }
}
