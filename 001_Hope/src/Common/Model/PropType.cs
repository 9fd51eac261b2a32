namespace Hope.Common.Model
{
    /// <summary>
    /// Item type ids backed by short, so ids above 255 fit, such as the currency ids in the 800
    /// range. Members are not kept in numeric order; for example 重铸石 = 164 comes after 202, and 银币
    /// = 806 comes before 802. Check the whole enum for duplicates before adding an id, because the
    /// compiler accepts two members with the same value and they would then share one item id.
    /// </summary>
    public enum PropType: short
    {
        #region 丹药类药品
        /// <summary>
        /// 黄芪
        /// </summary>
        黄芪 = 1,

        /// <summary>
        /// 浑元丹
        /// </summary>
        浑元丹 = 2,

        /// <summary>
        /// 党参
        /// </summary>
        党参 = 3,

        /// <summary>
        /// 固灵丹
        /// </summary>
        固灵丹 = 4,

        /// <summary>
        /// 红参
        /// </summary>
        红参 = 5,

        /// <summary>
        /// 芳菲草
        /// </summary>
        芳菲草 = 6,

        /// <summary>
        /// 桂枝汤
        /// </summary>
        桂枝汤 = 7,

        /// <summary>
        /// 嗜血草
        /// </summary>
        嗜血草 = 8,

        /// <summary>
        /// 灵芝
        /// </summary>
        灵芝 = 9,

        /// <summary>
        /// 火凤羽
        /// </summary>
        火凤羽 = 10,

        /// <summary>
        /// 千年灵芝
        /// </summary>
        千年灵芝 = 11,

        /// <summary>
        /// 万年雪莲
        /// </summary>
        万年雪莲 = 12,

        /// <summary>
        /// 白虎汤
        /// </summary>
        白虎汤 = 13,

        /// <summary>
        /// 千年银杏叶
        /// </summary>
        千年银杏叶 = 14,
        #endregion

        /// <summary>
        /// 体力药水
        /// </summary>
        体力药水 = 15,

        /// <summary>
        /// 人物经验丹
        /// </summary>
        人物经验丹 = 16,

        /// <summary>
        /// 武将经验丹
        /// </summary>
        武将经验丹 = 17,

        /// <summary>
        /// 偷袭令
        /// </summary>
        偷袭令 = 18,
        /// <summary>
        /// 抽奖券
        /// </summary>
        抽奖券 = 19,

        /// <summary>
        /// 招募令
        /// </summary>
        招募令 = 20,

        /// <summary>
        /// 改名卡
        /// </summary>
        改名卡 = 21,

        /// <summary>
        /// 大袋银币
        /// </summary>
        大袋银币 = 22,

        /// <summary>
        /// 藏宝图
        /// </summary>
        藏宝图 = 23,

        /// <summary>
        /// 超级藏宝图
        /// </summary>
        超级藏宝图 = 24,

        /// <summary>
        /// 九彩云龙珠
        /// </summary>
        九彩云龙珠 = 25,

        /// <summary>
        /// 高级九彩云龙珠
        /// </summary>
        高级九彩云龙珠 = 26,

        /// <summary>
        /// 玫瑰花
        /// </summary>
        玫瑰花 = 27,

        /// <summary>
        /// 万能武将碎片
        /// </summary>
        万能武将碎片 = 28,

        #region 武将之魂
        /// <summary>
        /// 黄月英之魂
        /// </summary>
        黄月英之魂 = 77,

        /// <summary>
        /// 刘备之魂
        /// </summary>
        刘备之魂 = 78,

        /// <summary>
        /// 赵云之魂
        /// </summary>
        赵云之魂 = 79,

        /// <summary>
        /// 关羽之魂
        /// </summary>
        关羽之魂 = 80,

        /// <summary>
        /// 张飞之魂
        /// </summary>
        张飞之魂 = 81,

        /// <summary>
        /// 诸葛亮之魂
        /// </summary>
        诸葛亮之魂 = 82,

        /// <summary>
        /// 张辽之魂
        /// </summary>
        张辽之魂 = 83,

        /// <summary>
        /// 司马懿之魂
        /// </summary>
        司马懿之魂 = 84,

        /// <summary>
        /// 曹操之魂
        /// </summary>
        曹操之魂 = 85,

        /// <summary>
        /// 夏侯渊之魂
        /// </summary>
        夏侯渊之魂 = 86,

        /// <summary>
        /// 甄姬之魂
        /// </summary>
        甄姬之魂 = 87,

        /// <summary>
        /// 夏侯惇之魂
        /// </summary>
        夏侯惇之魂 = 88,

        /// <summary>
        /// 小乔之魂
        /// </summary>
        小乔之魂 = 89,

        /// <summary>
        /// 孙尚香之魂
        /// </summary>
        孙尚香之魂 = 90,

        /// <summary>
        /// 大乔之魂
        /// </summary>
        大乔之魂 = 91,

        /// <summary>
        /// 孙权之魂
        /// </summary>
        孙权之魂 = 92,

        /// <summary>
        /// 周瑜之魂
        /// </summary>
        周瑜之魂 = 93,

        /// <summary>
        /// 步练师之魂
        /// </summary>
        步练师之魂 = 94,

        /// <summary>
        /// 袁绍之魂
        /// </summary>
        袁绍之魂 = 95,

        /// <summary>
        /// 群雄守护之魂
        /// </summary>
        群雄守护之魂 = 96,

        /// <summary>
        /// 祝融之魂
        /// </summary>
        祝融之魂 = 97,

        /// <summary>
        /// 袁术之魂
        /// </summary>
        袁术之魂 = 98,

        /// <summary>
        /// 貂蝉之魂
        /// </summary>
        貂蝉之魂 = 99,

        /// <summary>
        /// 吕布之魂
        /// </summary>
        吕布之魂 = 100,
        #endregion

        #region 武将碎片
        /// <summary>
        /// 黄月英碎片
        /// </summary>
        黄月英碎片 = 101,

        /// <summary>
        /// 刘备碎片
        /// </summary>
        刘备碎片 = 102,

        /// <summary>
        /// 赵云碎片
        /// </summary>
        赵云碎片 = 103,

        /// <summary>
        /// 关羽碎片
        /// </summary>
        关羽碎片 = 104,

        /// <summary>
        /// 张飞碎片
        /// </summary>
        张飞碎片 = 105,

        /// <summary>
        /// 诸葛亮碎片
        /// </summary>
        诸葛亮碎片 = 106,

        /// <summary>
        /// 张辽碎片
        /// </summary>
        张辽碎片 = 107,

        /// <summary>
        /// 司马懿碎片
        /// </summary>
        司马懿碎片 = 108,

        /// <summary>
        /// 曹操碎片
        /// </summary>
        曹操碎片 = 109,

        /// <summary>
        /// 夏侯渊碎片
        /// </summary>
        夏侯渊碎片 = 110,

        /// <summary>
        /// 甄姬碎片
        /// </summary>
        甄姬碎片 = 111,

        /// <summary>
        /// 夏侯惇碎片
        /// </summary>
        夏侯惇碎片 = 112,

        /// <summary>
        /// 小乔碎片
        /// </summary>
        小乔碎片 = 113,

        /// <summary>
        /// 孙尚香碎片
        /// </summary>
        孙尚香碎片 = 114,

        /// <summary>
        /// 大乔碎片
        /// </summary>
        大乔碎片 = 115,

        /// <summary>
        /// 孙权碎片
        /// </summary>
        孙权碎片 = 116,

        /// <summary>
        /// 周瑜碎片
        /// </summary>
        周瑜碎片 = 117,

        /// <summary>
        /// 步练师碎片
        /// </summary>
        步练师碎片 = 118,

        /// <summary>
        /// 袁绍碎片
        /// </summary>
        袁绍碎片 = 119,

        /// <summary>
        /// 群雄守护碎片
        /// </summary>
        群雄守护碎片 = 120,

        /// <summary>
        /// 祝融碎片
        /// </summary>
        祝融碎片 = 121,

        /// <summary>
        /// 袁术碎片
        /// </summary>
        袁术碎片 = 122,

        /// <summary>
        /// 貂蝉碎片
        /// </summary>
        貂蝉碎片 = 123,

        /// <summary>
        /// 吕布碎片
        /// </summary>
        吕布碎片 = 124,
        #endregion

        /// <summary>
        /// 名将碎片包
        /// </summary>
        名将碎片包 = 125,

        /// <summary>
        /// 神将碎片包
        /// </summary>
        神将碎片包 = 126,

        /// <summary>
        /// 稀有神将碎片包
        /// </summary>
        稀有神将碎片包 = 127,

        /// <summary>
        /// 蜀国神将碎片包
        /// </summary>
        蜀国神将碎片包 = 128,

        /// <summary>
        /// 魏国神将碎片包
        /// </summary>
        魏国神将碎片包 = 129,

        /// <summary>
        /// 吴国神将碎片包
        /// </summary>
        吴国神将碎片包 = 130,

        /// <summary>
        /// 群雄神将碎片包
        /// </summary>
        群雄神将碎片包 = 131,

        /// <summary>
        /// 白色材料包
        /// </summary>
        白色材料包 = 132,

        /// <summary>
        /// 蓝色材料包
        /// </summary>
        蓝色材料包 = 133,

        /// <summary>
        /// 红色材料包
        /// </summary>
        红色材料包 = 134,

        /// <summary>
        /// 金色材料包
        /// </summary>
        金色材料包 = 135,

        /// <summary>
        /// 帮战白银宝箱
        /// </summary>
        帮战白银宝箱 = 136,

        /// <summary>
        /// 帮战黄金宝箱
        /// </summary>
        帮战黄金宝箱 = 137,

        /// <summary>
        /// 帮战钻石宝箱
        /// </summary>
        帮战钻石宝箱 = 138,

        /// <summary>
        /// 首充大礼包
        /// </summary>
        首充大礼包 = 139,

        /// <summary>
        /// 千里传音
        /// </summary>
        千里传音 = 140,

        /// <summary>
        /// 铁矿石
        /// </summary>
        铁矿石 = 170,

        /// <summary>
        /// 随机药品
        /// </summary>
        随机药品 = 200,

        /// <summary>
        /// 随机神将
        /// </summary>
        随机神将 = 201,

        /// <summary>
        /// 能力彩色药水
        /// </summary>
        能力彩色药水 = 202,

        /// <summary>
        /// 重铸石
        /// </summary>
        重铸石 = 164,

        /// <summary>
        /// 首充礼包重置
        /// </summary>
        首充礼包重置 = 165,

        /// <summary>
        /// 隐身药水
        /// </summary>
        隐身药水 = 205,
        /// <summary>
        /// 银币
        /// </summary>
        银币 = 806,

        /// <summary>
        /// 元宝
        /// </summary>
        元宝 = 802,

        /// <summary>
        /// 体力
        /// </summary>
        体力 = 803,

        /// <summary>
        /// 帮派建设度
        /// </summary>
        帮派建设度 = 804,

        /// <summary>
        /// 帮贡
        /// </summary>
        帮贡 = 805,

        /// <summary>
        /// 补天神石
        /// </summary>
        补天神石 = 147,

        #region 藏品入神剑台75级需求材料
        
        /// <summary>
        /// 中号体力药水
        /// </summary>
        中号体力药水 = 152,

        /// <summary>
        /// 大号体力药水
        /// </summary>
        大号体力药水 = 153,

        /// <summary>
        /// 精炼石
        /// </summary>
        精炼石 = 177,

        /// <summary>
        /// 幸运石
        /// </summary>
        幸运石 = 178,

        /// <summary>
        /// 超级幸运石
        /// </summary>
        超级幸运石 = 179,

        /// <summary>
        /// 神将丹
        /// </summary>
        神将丹 = 180,

        /// <summary>
        /// 仙将丹
        /// </summary>
        仙将丹 = 181,

        /// <summary>
        /// 神将丹碎片
        /// </summary>
        神将丹碎片 = 182,

        /// <summary>
        /// 仙将丹碎片
        /// </summary>
        仙将丹碎片 = 183,
        #endregion

        /// <summary>
        /// Other names the client uses for these members; each shares the member's value.
        /// </summary>
        补天 = 补天神石,
        金元宝 = 元宝,
        金币 = 银币,
    }
}
