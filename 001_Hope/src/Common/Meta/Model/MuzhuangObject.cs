/*
 * Maps a three-column spreadsheet row to an entry with a byte Id, a name and a battle type id,
 * then upserts it into the shared MuzhuangObject table.
 */
using ExcelDataReader;
using Hope.Common.Meta;
using System;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class MuzhuangObject : IExcelRow
    {
        /// <summary>
        /// 编号
        /// </summary>
        public byte Id;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name;

        public short BattleTypeId;

        /// <summary>
        /// Convert.ToByte and Convert.ToInt16 throw OverflowException on text outside 0 to 255 and
        /// -32768 to 32767 respectively.
        /// </summary>
        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = Convert.ToByte(reader.GetValue(0).ToString());
            Name = reader.GetValue(1).ToString();
            BattleTypeId = Convert.ToInt16(reader.GetValue(2).ToString());
        }

        /// <summary>
        /// The same Id overwrites the earlier entry in place. Returns true either way.
        /// </summary>
        public bool Insert()
        {
            var ex = MetaTable<MuzhuangObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (ex != null)
            {
                var index = MetaTable<MuzhuangObject>.ItemList.IndexOf(ex);
                MetaTable<MuzhuangObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<MuzhuangObject>.Insert(this);
                return true;
            }
        }
    }
}
