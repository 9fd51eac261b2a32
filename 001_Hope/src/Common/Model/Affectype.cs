namespace Hope.Common.Model
{
    /// <summary>
    /// Byte effect codes; NULL is 0 and so is the default value.
    /// </summary>
    public enum Affectype : byte
    {
        NULL = 0,

        Miss = 1,

        Attacked = 2,
    }
}
