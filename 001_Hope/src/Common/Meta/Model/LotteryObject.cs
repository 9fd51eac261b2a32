/*
 * Builds lottery entries from spreadsheet rows and keeps them in the shared LotteryObject table
 * keyed by Id. Columns 0 to 4 hold the id, quality, prop name, amount and weight. The prop name is
 * resolved against the PropObject table, which must already be loaded.
 */
using ExcelDataReader;
using Hope.Common.Meta;
using System;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class LotteryObject: IExcelRow
    {
        public int Id; 
        public string Quality; 
        public PropObject Prop; 
        public int Amount; 
        public int WeightStart; 
        public int WeightEnd;
        public int WeightValue; 

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = MetaFactory.ReadStreamInt(reader, 0);
            Quality = reader.GetValue(1).ToString();
            string propName = reader.GetValue(2).ToString();
            Amount = MetaFactory.ReadStreamInt(reader, 3);
            WeightValue = MetaFactory.ReadStreamInt(reader, 4);
           
 
            // The first prop whose Name matches exactly wins. With no match, Prop stays null and a
            // log line is written, but the rest of the row is kept.
            var prop = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name==propName);
            if (prop == null)
            {
                log("lottery object not found prop name " + propName);
            }
            else
            {
                Prop = prop;
            }
        }

        /// <summary>
        /// Upsert by Id: a repeated Id overwrites the earlier row in place, and a new Id is
        /// appended. Returns true in both branches.
        /// </summary>
        public bool Insert()
        {
            var ex = MetaTable<LotteryObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (ex != null)
            {
                var index = MetaTable<LotteryObject>.ItemList.IndexOf(ex);
                MetaTable<LotteryObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<LotteryObject>.Insert(this);
                return true;
            }
        }
    }
}
