namespace Hope.Common.Code
{
    /// <summary>
    /// A server's kind in the server list; no name is fixed by the code.
    /// </summary>
    public enum ServerType : byte
    {
    }
}
