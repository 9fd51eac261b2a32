/*
 * Byte-backed character classes: 逍遥生 is 0 and 混天魔 is 1.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 人物角色职业
    /// </summary>
    public enum CharactorEnum : byte
    {
        逍遥生 = 0,
        混天魔 = 1
    }
}
