namespace Hope.Common.Model
{
    /// <summary>
    /// Byte formation states 0 to 2; 途中 is the default value.
    /// </summary>
    public enum FormationStatus : byte
    {
        途中 =  0,
        进行中 = 1,
        返回 = 2,
    }

}
