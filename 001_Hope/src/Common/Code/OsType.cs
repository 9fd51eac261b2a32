namespace Hope.Common.Code
{
    /// <summary>
    /// 系统类型: the client's operating system, sent as a byte with Auth.
    /// </summary>
    public enum OsType : byte
    {
        Android = 1
    }
}
