namespace Hope.Common.Code
{
    public enum BattleParameterCode:byte
    {
        /// <summary>
        /// Parameter keys with implicit values from 0. Inserting a member shifts every later key.
        /// </summary>
        BehaviorType
     ,OwnerId
     ,Name
     ,ModelTypeId
     ,Hp
     ,HpMax
     ,Mp
     ,MpMax
     ,Message
     ,Duration
     ,Delay
     ,EffectId
     ,AoeCamp,
        TargetId,
        SkillId,
        Buffs,
        Star,
        ShowType,//显示类型
        AttackEffectBuList,//攻击特效的BUFF列表
        AttackEffectIdList,//攻击特效里面的ID
        BottomEffectType,//神将底座类型
        Stage//状态
    }
}
