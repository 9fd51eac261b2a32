namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// 正面 is 0, so a default value reads as 正面.
    /// </summary>
    public enum OfficialPositionType : byte
    {
        正面 = 0,

        负面 = 1,

        国王 = 2,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        正 = 正面,

        正向职位 = 正面,

        副 = 负面,

        逆向职位 = 负面,

        王 = 国王,

        王城 = 国王,
    }
}
