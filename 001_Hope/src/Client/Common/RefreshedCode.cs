/*
 * Entities that need a refresh, int-backed and numbered 1 to 5.
 */
namespace Hope.Client.Common
{
    /// <summary>
    /// 需更新的实体
    /// </summary>
    public enum RefreshedCode
    {
        Player = 1,
        Animal = 2,
        Prop = 3,
        PropList = 4,
        AnimalList = 5
    }
}
