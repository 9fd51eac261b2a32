namespace Hope.Common.Model
{
    /// <summary>
    /// Byte battle video kinds; Nil is 0 and stands for none.
    /// </summary>
    public enum BattleVideoType : byte
    {
        Nil = 0,
        诸侯混战 = 1,
        排位赛 = 2,
    }
}
