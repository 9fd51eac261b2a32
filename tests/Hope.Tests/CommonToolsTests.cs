using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Xunit;

namespace Hope.Tests
{
    /// <summary>In the client's collection, so that loading the shipped items runs apart from a boot that loads them too.</summary>
    [Collection("client")]
    public class CommonToolsTests
    {
        /// <summary>The shipped 道具 workbook, read from Excel.bytes as the patch view reads it.</summary>
        static CommonToolsTests()
        {
            var zip = new ZipInputStream(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", "Excel.bytes"))) { Password = "111111" };
            // Stops with the stream on the workbook's entry, so the CopyTo below copies only that
            // entry's bytes.
            while (zip.GetNextEntry().Name != "29道具.bytes") { }
            var book = new MemoryStream();
            zip.CopyTo(book);
            // CopyTo leaves the position at the end, and the load would read nothing from there.
            book.Position = 0;
            MetaFactory.LoadStream("29道具", book, null);
        }

        [Fact]
        public void ParsePropList_ResolvesNamesToIdsAndAmounts()
        {
            var list = CommonTools.ParsePropList("浑元丹:3|玫瑰花:1");
            Assert.Equal(new[] { (2, 3), (27, 1) }, list.ConvertAll(p => (p.Id, p.V)));
            Assert.Empty(CommonTools.ParsePropList(""));
        }

        [Fact]
        public void ParsePropList_RefusesUnknownNamesAndNonPositiveAmounts()
        {
            // Assert.Throws matches the exact type, so these two must throw plain Exception and
            // not a subclass.
            Assert.Throws<Exception>(() => CommonTools.ParsePropList("不存在:1"));
            Assert.Throws<Exception>(() => CommonTools.ParsePropList("浑元丹:0"));
            // The trailing separator leaves an empty entry with no amount. It fails on indexing,
            // not with the Exception the checks above throw.
            Assert.Throws<IndexOutOfRangeException>(() => CommonTools.ParsePropList("浑元丹:1|"));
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

            // Past the end of the curve the part keeps its stat but gains nothing.
            var outOfRange = CommonTools.GetGemstoneGain(EquipmentPartTypeCode.武器, 11);
            Assert.Equal((byte)GainTypeCode.伤害, outOfRange.Id);
            Assert.Equal(0, outOfRange.V);
        }
    }
}
