namespace Hope.Common.Code
{
    /// <summary>
    /// 传输数据键: keys of the LoadBattleAnimals reply and of each animal entry in its list. The entry
    /// keys 0 to 4 follow EntityBase.Id and AnimalEntityCode.
    /// </summary>
    public enum TransferDataKey : byte
    {
        EntityId = 0,
        MetaId = 1,
        Nickname = 2,
        AnimalLevel = 3,
        Active = 4,
        State = 5,//AnimalBattleStatus
        BattleAnimalList = 6
    }
}
