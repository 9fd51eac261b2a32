namespace Hope.Common.Code
{
    /// <summary>
    /// The channel the client is published on; sent as a byte and read from the server list.
    /// </summary>
    public enum PublishType : byte
    {
        TapDB = 1,
        Wegame = 2,
    }
}
