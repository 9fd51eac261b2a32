namespace Hope.Common.Code
{
    /// <summary>
    /// 天赋编号: the talent slot to switch to, sent as a byte. Numbered from 1 like the spell plans.
    /// </summary>
    public enum TalentNumber : byte
    {
        天赋1 = 1,
        天赋2 = 2,
        天赋3 = 3
    }
}
