namespace Hope.Common.Code
{
    public enum BattleClientBehaviorTypeCode : byte
    {
        /// <summary>
        /// Implicit codes from 0. Member order fixes the value sent to the client.
        /// </summary>
        静态动作,
        远程攻击,
        近战攻击,
        被攻击动作,
        躲闪动作,
        倒地动作,
        离场动作,
        进场动作,
        复活动作,
        复位动作,
        群体特效,//群体特效
        单体特效,//单体特效
        烈火燎原,
        水淹七军,
        万剑齐发,
        力劈华山,

        /// <summary>
        /// Names the client's battle playback uses. Each name BattleGround dispatches on and the one its
        /// behaviour checks share the declared member's value: 离场/怪物离场 for 离场行为, 复位/返回原位 for
        /// 复位行为, 特效行为功能 for 力劈华山行为. 出场表演, 远程群攻击 and Continue_Next are codes of their
        /// own, since BattleGround's switch needs every case distinct.
        /// </summary>
        静态行为 = 静态动作,
        进场 = 进场动作,
        离场 = 离场动作,
        怪物离场 = 离场动作,
        被攻击 = 被攻击动作,
        被攻击行为 = 被攻击动作,
        复位 = 复位动作,
        返回原位 = 复位动作,
        近战攻击动作表演 = 近战攻击,
        普通攻击 = 近战攻击,
        特效行为功能 = 力劈华山,
        死亡 = 倒地动作,
        出场表演 = 16,
        远程群攻击 = 17,
        Continue_Next = 18,
    }
}
