/*
 * Byte-backed kinds of element in a battle recording, numbered 1 to 20 without gaps; the default 0
 * matches no member, so an unset value can be told apart from every real element.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 录像片段类型
    /// </summary>
    public enum RecordElementType : byte
    {
        FightStart=1,
        RoundStart=2,
        RoundEnd=3,
        FightEnd=4,
        OpenUi=5,
        AiChat=6,
        UseSkill=7,
        UseProp=8,
        PhysicalAttack=9,
        HpChanged=10,
        HpMaxChanged=11,
        MpChanged=12,
        MpMaxChanged=13,
        BuffsChanged=14,
        MoveToTarget=15,
        MoveBack=16,
        Protect=17,
        RunAway=18,
        Attacked=19,
        Miss=20,
    }
}
