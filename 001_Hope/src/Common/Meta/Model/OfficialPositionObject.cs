/*
 * Loads official rank definitions from spreadsheet rows: an id, a name, a type parsed from text
 * into OfficialPositionType, and a description. Each entry is then upserted into the shared table
 * by Id.
 */
using ExcelDataReader;
using Hope.Common.Meta;
using System;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// 官位
    /// </summary>
    [Serializable]
    public class OfficialPositionObject: IExcelRow
    {
        /// <summary>
        /// 编号
        /// </summary>
        public byte Id;
        /// <summary>
        /// 官衔名称
        /// </summary>
        public string Name;

        /// <summary>
        /// 官衔类型
        /// </summary>
        public OfficialPositionType Type;

        /// <summary>
        /// 官衔描述
        /// </summary>
        public string Desc;

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = MetaFactory.ReadStreamByte(reader, 0);
            Name = reader.GetValue(1).ToString();

            // Enum.TryParse here is case-sensitive and also accepts numeric text. If parsing
            // fails, Type keeps its current value (the enum default on a new object), and nothing
            // is logged.
            string typeStr = reader.GetValue(2).ToString();
            OfficialPositionType typeEnum;
            if (Enum.TryParse(typeStr, out typeEnum))
            {
                Type = typeEnum;
            }
            Desc = reader.GetValue(3).ToString(); 
        }

        /// <summary>
        /// An existing Id is replaced at its index; otherwise the entry is appended. Always returns
        /// true.
        /// </summary>
        public bool Insert()
        {
            var ex = MetaTable<OfficialPositionObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (ex != null)
            {
                var index = MetaTable<OfficialPositionObject>.ItemList.IndexOf(ex);
                MetaTable<OfficialPositionObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<OfficialPositionObject>.Insert(this);
                return true;
            }
        }
    }
}
