/*
 * Byte-backed enum of three spell solutions numbered 1 to 3, with zero unnamed.
 */
namespace Hope.Common.Model
{
    // 在法术方案功能开发之前就已经用数值表示方案的使用状态
    public enum PlayerSpellSolutionType : byte
    {
        方案1 = 1,

        方案2 = 2,

        方案3 = 3,
    }
}
