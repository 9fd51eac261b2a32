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
        仙将底座
    }
}
