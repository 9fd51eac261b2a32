namespace Hope.Common.Code
{
    /// <summary>
    /// 参数代码: byte keys of operation and event parameter dictionaries. Id, Default, Message,
    /// Target, Nickname, Code and LimitDate are also read from serialized faction and faction-member
    /// entries, so they keep those entries' keys; the others are distinct from them.
    /// </summary>
    public enum ParameterCode : byte
    {
        /// <summary>
        /// EntityBase.Id, which NetworkDataContract writes under key 0.
        /// </summary>
        Id = 0,
        /// <summary>
        /// The main payload; key 1, the first positional key, and FactionEntityCode.Number.
        /// </summary>
        Default = (byte)Hope.Common.Model.FactionEntityCode.Number,
        Message = (byte)Hope.Common.Model.FactionEntityCode.Announcement,
        Target = (byte)Hope.Common.Model.FactionEntityCode.LeaderId,
        Nickname = (byte)Hope.Common.Model.FactionMemberCode.PlayerName,
        Code = (byte)Hope.Common.Model.FactionMemberCode.Race,
        LimitDate = (byte)Hope.Common.Model.FactionMemberCode.OfflineMinutes,

        List = 20,
        Param = 21,
        Param2 = 22,
        Position = 23,
        TargetMmoId = 24,
        LeagueRemainCnt = 25,

        /// <summary>
        /// Positional keys 1..6: the hero equipment views read under these the same equipment-list and
        /// refine pushes that the hero and character views read under keys 1..6.
        /// </summary>
        Pre1 = 1,
        Pre2 = 2,
        Pre3 = 3,
        Pre4 = 4,
        Pre5 = 5,
        Pre6 = 6,

        // The faction details event carries the member record under Default and the faction under 2.
        成员信息 = Default,
        帮派信息 = 2,

        事件码 = 50,//战斗事件的FightEventCode
        战斗阵营 = 51,
        观战模式 = 52,
        战斗单位列表 = 53,
        战斗录像 = 54,
        战斗单位Id = 55,
        消息内容 = 56,

        /// <summary>
        /// The OperationEventCode of an OperationCode.Event request. Its arguments sit on keys 1..n,
        /// so it takes the top key.
        /// </summary>
        SubOperationCode = 255
    }
}
