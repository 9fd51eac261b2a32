namespace Hope.Common.Model

{
    /// <summary>
    /// Byte arm type codes 0 to 3; 攻击兵 is the default value.
    /// </summary>
    public enum ArmEnumType : byte
    {
        攻击兵 = 0,
        物防兵 = 1,
        法防兵 = 2,
        速度兵 = 3,
    }
}
