namespace Hope.Common.Code
{
    /// <summary>
    /// 数据键: parameter keys the HUD and NPC menu read. Callers pass them straight to
    /// TryReadDic(dic, byte key, ...), so they are byte constants, not enum members. 值N is
    /// positional key N. The HUD and NPC replies keep their values in positional order (model 1,
    /// level or name 2, then 3 and 4), the map load carries its map number on key 1, and the
    /// character detail keys are PlayerEntityCode's. Different replies may share a key.
    /// </summary>
    public static class DataKey
    {
        public const byte 值0 = 0;
        public const byte 值1 = 1;
        public const byte 值2 = 2;
        public const byte 值3 = 3;
        public const byte 值4 = 4;
        public const byte 值11 = 11;

        public const byte 模型编号 = 1;
        public const byte 名字 = 2;
        public const byte 内容 = 3;
        public const byte 扩展 = 4;
        public const byte 血量比例 = 3;
        public const byte 法力比例 = 4;

        public const byte 地图序号 = 1;

        public const byte 类型编号 = (byte)Hope.Common.Model.PlayerEntityCode.CharacterType;
        public const byte 等级 = (byte)Hope.Common.Model.PlayerEntityCode.Level;
        public const byte 经验值 = (byte)Hope.Common.Model.PlayerEntityCode.Exp;
        public const byte 经验值2 = (byte)Hope.Common.Model.PlayerEntityCode.ExpMax;
        public const byte 属性 = (byte)Hope.Common.Model.PlayerEntityCode.Attribute;
        public const byte 阵营类型编号 = (byte)Hope.Common.Model.PlayerEntityCode.Country;
    }
}
