namespace Hope.Common.Code
{
    /// <summary>
    /// MMO实体类型代码
    /// </summary>
    public enum MmoTypeCode : byte
    {
        /// <summary>
        /// Kinds of MMO entity with codes 0 to 5.
        /// </summary>
        Character=0,
        Npc=1,
        Monster=2,
        System=3,
        Animal=4 ,
        Mirror=5
    }
}
