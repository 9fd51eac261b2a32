/*
 * Byte achievement codes numbered 0 through 31 without gaps; 月卡推荐 is 0 and so is the default
 * value.
 */
namespace Hope.Common.Meta.Model
{
    public enum AchievementType : byte
    {
        月卡推荐 = 0,

        武将数量 = 1,

        三星武将数量 = 2,
        五星武将数量 = 3,
        五星神将数量 = 4,

        王战进攻胜利 = 5,
        王战进攻失败 = 6,

        挑战排位赛次数 = 7,

        超级炼化次数 = 8,

        武将技能高级洗练次数 = 9,

        获得月卡次数 = 10,

        消耗体力数量 = 11,

        拥有银币数量 = 12,

        到达官职职位 = 13,

        挑战神将击杀次数 = 14,

        通天塔层数 = 15,

        升级神兵成功次数 = 16,

        升级神兵失败次数 = 17,

        升级仙器次数 = 18,

        攻城战加速次数 = 19,

        城堡等级 = 20,

        获得粮食数量 = 21,

        获得木材数量 = 22,

        击杀15星次数 = 23,

        击杀钟馗次数 = 24,

        成为国王次数 = 25,

        使用超级藏宝图次数 = 26,

        十连招募次数 = 27,

        升级宝石次数 = 28,

        拥有10级宝石数量 = 29,

        出师徒弟数量 = 30,
        
        /// <summary>
        /// Highest code; the enum is byte-backed, so no code can go past 255.
        /// </summary>
        抽奖次数 = 31,
    }
}
