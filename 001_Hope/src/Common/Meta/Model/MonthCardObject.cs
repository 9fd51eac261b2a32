/*
 * Holds month-card definitions read from a six-column spreadsheet row and stored in the shared
 * MonthCardObject table by Id. Values are converted straight from cell text with no lookups into
 * other tables, so these rows do not depend on any other table being loaded first.
 */
using ExcelDataReader;
using Hope.Common.Meta;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// 月卡对象
    /// </summary>
    [Serializable]
    public class MonthCardObject : IExcelRow
    {
        /// <summary>
        /// 编号
        /// </summary>
        public byte Id;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name;

        /// <summary>
        /// 描述
        /// </summary>
        public string Desc;

        /// <summary>
        /// 展示积分
        /// </summary>
        public int Score;
       
        public List<string> FastCopyList = new List<string>();

        /// <summary>
        /// 展示积分国战经验
        /// </summary>
        public int PlayerExp;

        /// <summary>
        /// 武将经验
        /// </summary>
        public int AnimalExp;

        /// <summary>
        /// Reads columns 0 to 5 in order: id, name, description, score, player exp and animal exp.
        /// Id goes through Convert.ToByte, so text above 255 throws OverflowException. FastCopyList
        /// is not touched here.
        /// </summary>
        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = Convert.ToByte(reader.GetValue(0).ToString());
            Name = reader.GetValue(1).ToString();
            Desc = reader.GetValue(2).ToString();
            Score = Convert.ToInt32(reader.GetValue(3).ToString());
            PlayerExp = Convert.ToInt32(reader.GetValue(4).ToString());
            AnimalExp = Convert.ToInt32(reader.GetValue(5).ToString());
        }

        /// <summary>
        /// A duplicate Id replaces the earlier card at its index, and a new Id is appended. The
        /// return is always true.
        /// </summary>
        public bool Insert()
        {
            var ex = MetaTable<MonthCardObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (ex != null)
            {
                var index = MetaTable<MonthCardObject>.ItemList.IndexOf(ex);
                MetaTable<MonthCardObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<MonthCardObject>.Insert(this);
                return true;
            }
        }
    }
}
