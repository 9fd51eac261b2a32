namespace Hope.Client.Common
{
    /// <summary>
    /// A unit's battle action: its type plus the related and target unit ids.
    /// </summary>
    public class FightUnitInput
    {
        /// <summary>
        /// 战斗操作类型
        /// </summary>
        public enum InputType: byte
        {
            /// <summary>
            /// The enum is stored as a byte, so values must stay within 0 to 255. The trailing
            /// notes say which id each type uses.
            /// </summary>
            物理攻击 = 0,// TargetId
            法术攻击 = 1,
            道具 = 2,
            召唤 = 3, // RelatedId
            召还 = 4, // RelatedId
            防御 = 5,
            保护 = 6, // TargetId
            逃跑 = 7,
            自动 = 8
        }

        /// <summary>
        /// 操作类型
        /// </summary>
        private InputType type;

        /// <summary>
        /// 自身ID
        /// 物理攻击：自身ID（用于客户端请求时指定ID）
        /// 法术攻击：自身ID
        /// 道具：-
        /// 召唤：主动放弃士气的人战斗单元ID
        /// 召还：被召还的战斗单元ID
        /// 防御：防御者ID
        /// 保护：保护者ID
        /// 逃跑：逃跑者ID
        /// </summary>
        private string relatedId;

        /// <summary>
        /// 攻击目标ID
        /// 物理攻击：被攻击目标ID
        /// </summary>
        private string targetId;
    }
}
