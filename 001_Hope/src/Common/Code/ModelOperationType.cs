/*
 * Entity operations, int-backed and implicitly numbered 0 to 3.
 */
namespace Hope.Common.Code
{
    /// <summary>
    /// 实体操作类型
    /// </summary>
    public enum ModelOperationType
    {
        Initialize,
        Add,
        Remove,
        Update
    }
}
