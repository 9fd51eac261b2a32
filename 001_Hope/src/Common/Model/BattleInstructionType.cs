namespace Hope.Common.Model
{
    /// <summary>
    /// Byte values 0-8; a default value reads as 普攻.
    /// </summary>
    public enum BattleInstructionType : byte
    {
        普攻 = 0,

        技能 = 1,

        道具 = 2,

        召唤 = 3,

        召还 = 4,

        防御 = 5,

        逃跑 = 6,

        保护 = 7,

        捕捉 = 8,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        物理攻击 = 普攻,

        PhysicalAttack = 普攻,

        武将普通攻击 = 普攻,

        使用技能 = 技能,

        使用道具 = 道具,

        Call = 召唤,

        CallBack = 召还,
    }
}
