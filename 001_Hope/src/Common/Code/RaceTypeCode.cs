namespace Hope.Common.Code
{
    /// <summary>
    /// Character race; parsed by name from the character table, so the names must match the workbook.
    /// </summary>
    public enum RaceTypeCode : byte
    {
        人类 = 1,
        魔族 = 2,
        超脱 = 3,
        Elf = 4,
        Factory = 5,
    }
}
