namespace Hope.Common.Protocol
{
    /// <summary>
    /// Keys of the bazaar stall-list reply.
    /// </summary>
    public enum BazaarResponseDTParam : byte
    {
        TABLE = 1
    }
}
