namespace Hope.Common.Code
{
    /// <summary>
    /// A quiz option; its value is also the option's parameter key, so it stays clear of keys 1 to 4.
    /// </summary>
    public enum QuestionFlag : byte
    {
        A = 11,
        B = 12,
        C = 13,
        D = 14,
    }
}
