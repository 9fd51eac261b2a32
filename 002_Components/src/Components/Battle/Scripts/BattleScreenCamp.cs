namespace Components.Battle.Scripts
{
    /// <summary>
    /// 屏幕阵营: the side of the screen a battle seat is on. Seats are either the hero's side or the
    /// other one, so 对方, 敌方 and Enemy name the same side and share its value.
    /// </summary>
    public enum BattleScreenCamp
    {
        友方 = 0,
        对方 = 1,
        敌方 = 对方,
        Enemy = 对方
    }
}
