namespace Hope.Common.Code
{
    /// <summary>
    /// An animal's spell type, parsed from the animal table; no name is fixed by the code.
    /// </summary>
    public enum SpellTypeCode : byte
    {
    }
}
