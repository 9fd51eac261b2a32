namespace Hope.Common.Code
{
    /// <summary>
    /// 神将的底座类型
    /// </summary>
    public enum BottomEffectType : byte
    {
        /// <summary>
        /// Pedestal types, where 0 means none.
        /// </summary>
        Nil,
        神将底座,
        仙将底座,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        神将 = 神将底座,
        仙将 = 仙将底座
    }
}
