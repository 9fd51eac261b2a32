/*
 * Loads one level of a progression track from a spreadsheet row: a target amount, an experience
 * cap, a description and a gain list. The gain column is parsed by MetaFactory.ParseGain. Insert
 * replaces the entry with the same short Id in place, or appends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Model;
using MongoDB.Bson;
using ExcelDataReader;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class SuperAnimalObject : IExcelRow
    {
        public short Id;
        public int Level;
        public int TargetAmount;
        public long ExpMax;
        public string Desc;
        public List<IntItem> Gains;
        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = Convert.ToInt16(reader.GetValue(0).ToString());
            Level = Convert.ToInt32(reader.GetValue(1).ToString());
            TargetAmount = Convert.ToInt32(reader.GetValue(2).ToString());
            // Parsed with Convert.ToInt32, so the cell must fit in int range even though the field
            // is long.
            ExpMax = Convert.ToInt32(reader.GetValue(3).ToString());
            // Strips double quotes from both ends only; quotes inside the text are kept.
            Desc = reader.GetValue(4).ToString().Trim(new char[] { '"' });
            Gains = MetaFactory.ParseGain(reader.GetValue(5).ToString(), log);
        }

        public bool Insert()
        {
            var exist = MetaTable<SuperAnimalObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (exist != null)
            {
                var index = MetaTable<SuperAnimalObject>.ItemList.IndexOf(exist);
                MetaTable<SuperAnimalObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<SuperAnimalObject>.Insert(this);
                return true;
            }
        }
    }
}
