using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Xunit;

namespace Hope.Tests
{
    public class MetaFactoryTests
    {
        static void Load(string name, List<string> log)
        {
            // Workbooks are read from the Data folder under the working directory, named as the
            // table plus ".xlsx".
            MetaFactory.LoadStream(name, File.OpenRead(Path.Combine("Data", name + ".xlsx")), log.Add);
        }

        [Fact]
        public void LoadStream_FillsTheTableFromTheRowsAfterTheHeader()
        {
            var log = new List<string>();
            // The model table loads before the character table, and the ModelMeta.Name check below
            // relies on it being filled.
            Load("12模型", log);
            Load("1角色", log);

            var list = MetaTable<CharacterObject>.ItemList.OrderBy(p => p.Id).ToList();
            Assert.Equal(new byte[] { 1, 2 }, list.Select(p => p.Id));
            Assert.Equal(RaceTypeCode.人类, list[0].Race);
            Assert.Equal(GenderTypeCode.女, list[1].Gender);
            Assert.Equal("男剑客", list[0].ModelMeta.Name);
            Assert.True(list[0].Enable);
            Assert.False(list[1].Enable);
            Assert.Contains("共加载了2个(1角色)", log);
        }

        [Fact]
        public void LoadStream_LogsAndSkipsAnUnknownWorkbook()
        {
            var log = new List<string>();
            var stream = new MemoryStream(new byte[] { 1, 2, 3 });
            // These three bytes are not a workbook. The unknown name alone decides the outcome,
            // and the log then holds only the one line.
            MetaFactory.LoadStream("99未知", stream, log.Add);
            Assert.Equal(new[] { "未定义的meta类型:99未知" }, log);
        }
    }
}
