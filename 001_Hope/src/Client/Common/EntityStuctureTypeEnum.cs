namespace Hope.Client.Common
{
    /// <summary>
    /// 实体类型
    /// </summary>
    public enum EntityStuctureTypeEnum
    {
        /// <summary>
        /// Numbering starts at 1. The equipment and shop-item codes must match the front end.
        /// </summary>
        普通道具 = 1,
        装备=2,        //与前端相同，不能改变
        召唤兽=3,
        角色=4,
        伙伴=5,
        商店道具=6,       //与前端相同，不能改变        
    }
}
