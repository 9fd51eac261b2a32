using System;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Xunit;

namespace Hope.Tests
{
    public class CommonToolsTests
    {
        static CommonToolsTests()
        {
            MetaTable<PropObject>.Insert(new PropObject { Id = 7, Name = "金疮药" });
            MetaTable<PropObject>.Insert(new PropObject { Id = 9, Name = "回城符" });
        }

        [Fact]
        public void ParsePropList_ResolvesNamesToIdsAndAmounts()
        {
            var list = CommonTools.ParsePropList("金疮药:3|回城符:1");
            Assert.Equal(new[] { (7, 3), (9, 1) }, list.ConvertAll(p => (p.Id, p.V)));
            Assert.Empty(CommonTools.ParsePropList(""));
        }

        [Fact]
        public void ParsePropList_RefusesUnknownNamesAndNonPositiveAmounts()
        {
            Assert.Throws<Exception>(() => CommonTools.ParsePropList("不存在:1"));
            Assert.Throws<Exception>(() => CommonTools.ParsePropList("金疮药:0"));
            Assert.Throws<IndexOutOfRangeException>(() => CommonTools.ParsePropList("金疮药:1|"));
        }

        [Fact]
        public void GetGemstoneGain_GivesEachPartItsStatAndCurve()
        {
            var weapon = CommonTools.GetGemstoneGain(EquipmentPartTypeCode.武器, 6);
            Assert.Equal((byte)GainTypeCode.伤害, weapon.Id);
            Assert.Equal(700, weapon.V);

            var clothes = CommonTools.GetGemstoneGain(EquipmentPartTypeCode.衣服, 1);
            Assert.Equal((byte)GainTypeCode.Alldef, clothes.Id);
            Assert.Equal(100, clothes.V);

            var outOfRange = CommonTools.GetGemstoneGain(EquipmentPartTypeCode.武器, 11);
            Assert.Equal((byte)GainTypeCode.伤害, outOfRange.Id);
            Assert.Equal(0, outOfRange.V);
        }
    }
}
