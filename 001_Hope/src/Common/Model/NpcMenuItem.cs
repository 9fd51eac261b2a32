using Hope.Common.Protocol;

namespace Hope.Common.Model
{
    /// <summary>
    /// NPC菜单对象
    /// </summary>
    public class NpcMenuItem
    {
        /// <summary>
        /// Has no network member code, so this flag stays on the server and is not sent with the
        /// menu.
        /// </summary>
        public bool ForceShow;
        /// <summary>
        /// 活动类型编号
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public byte ActivityTypeId { get; set; }

        /// <summary>
        /// 菜单名称
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public string Title { get; set; }

        /// <summary>
        /// Npc菜单代码
        /// </summary>
        [NetworkDataMember(Code = 3)]
        public byte Code { get; set; }
    }
}
