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
        力劈华山
    }
}
