/*
 * Byte codes for how a battle action is shown, numbered 0 to 52 without gaps; multi-step moves
 * such as 连击 and 七进七出 take one code per step, in step order.
 */
namespace Hope.Common.Code
{
    public enum BattleShowTypeCode : byte
    {
        Nil = 0,
        普攻 = 1,
        暴击 = 2,
        致命 = 3,
        暴击致命 = 4,
        分裂攻击 = 5,
        躲闪 = 6,
        反击 = 7,
        吸血 = 8,
        无双乱舞 = 9,
        火烧赤壁1 = 10,
        火烧赤壁2 = 11,
        火烧赤壁3 = 12,
        全军突击 = 13,
        加防技能 = 14,
        加攻技能 = 15,
        回血技能 = 16,

        烈火燎原 = 17,
        水淹七军 = 18,
        /// <summary>
        /// 连击N is N plus 18, so 连击1 is 19 and 连击10 is 28.
        /// </summary>
        连击1 = 19,
        连击2 = 20,
        连击3 = 21,
        连击4 = 22,
        连击5 = 23,
        连击6 = 24,
        连击7 = 25,
        连击8 = 26,
        连击9 = 27,
        连击10 = 28,
        七进七出1 = 29,
        七进七出2 = 30,
        七进七出3 = 31,
        七进七出4 = 32,
        七进七出5 = 33,
        七进七出6 = 34,
        七进七出7 = 35,
        万剑齐发1 = 36,
        万剑齐发2 = 37,
        万剑齐发3 = 38,
        力劈华山1 = 39,
        力劈华山2 = 40,
        力劈华山3 = 41,
        喊话 = 42,

        加速技能 = 43,
        李代桃僵 = 44,

        天雷滚滚_触发 = 45,
        天雷滚滚_被攻击 = 46,
        伤害增加 = 47,
        速度增加 = 48,
        防御增加 = 49,
        防御降低 = 50,
        法暴 = 51,

        冲锋陷阵 = 52,

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        普通攻击 = 普攻,
        /// <summary>
        /// Alias of Nil, so both names read as 0.
        /// </summary>
        空闲 = Nil
    }
}
