/*
 * Loads one tier of a cumulative lottery reward from a spreadsheet row: step, title, price and a
 * reward item list parsed by CommonTools.ParsePropList. Insert replaces the entry with the same
 * byte Id in place, or appends it, so at most 256 distinct tiers can be kept apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Model;
using MongoDB.Bson;
using ExcelDataReader;
using Hope.Common.Protocol;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class TotalLotteryObject : IExcelRow
    {
        public byte Id;
        public byte Step;
        public string Title;
        public int Price;
        public List<IntIntItem> PropList;
        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            // ReadStreamByte and ReadStreamInt read numeric cells, while title and item list use
            // GetString.
            Id = MetaFactory.ReadStreamByte(reader, 0);
            Step = MetaFactory.ReadStreamByte(reader, 1);
            Title = reader.GetString(2);
            Price = MetaFactory.ReadStreamInt(reader, 3);
            PropList = CommonTools.ParsePropList(reader.GetString(4));
        }

        public bool Insert()
        {
            var exist = MetaTable<TotalLotteryObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (exist != null)
            {
                var index = MetaTable<TotalLotteryObject>.ItemList.IndexOf(exist);
                MetaTable<TotalLotteryObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<TotalLotteryObject>.Insert(this);
                return true;
            }
        }
    }
}
