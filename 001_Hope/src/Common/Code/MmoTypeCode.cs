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
        Mirror=5,

        /// <summary>
        /// Other names the client uses; each shares the member's value. The kinds from Summon on are
        /// entities of their own.
        /// </summary>
        NPC = Npc,
        玩家 = Character,
        幻梦 = Mirror,
        Pet = Animal,
        Summon = 6,
        小地图Npc = 7,
        采集物 = 8,
        传送阵 = 9,
        交互物 = 10
    }
}
