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
        Stage,//状态

        /// <summary>
        /// Names the client's battle behaviours read the same keys under; each shares the
        /// key's value.
        /// </summary>
        行为类型 = BehaviorType,
        战斗编号 = OwnerId,
        角色Id = OwnerId,
        HP = Hp,
        MP = Mp,
        文字 = Message,
        持续时长 = Duration,
        延迟 = Delay,
        特效代码 = EffectId,
        目标战斗编号 = TargetId,
        目标Id = TargetId,
        BUFF变化 = Buffs,
        行为代码 = ShowType,
        被效果的战斗编号 = AttackEffectBuList,
        效果代码 = AttackEffectIdList,
    }
}
