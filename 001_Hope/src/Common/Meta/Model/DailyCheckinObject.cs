/*
 * Turns one spreadsheet row into a daily check-in reward: an id, a day, a prop found by name and
 * an amount. The row is then added to the shared table keyed by Id, or replaces the entry already
 * there. LoadFromReader looks the prop up in the PropObject table, so that table must be loaded
 * first.
 */
using ExcelDataReader;
using Hope.Common.Meta;
using System;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class DailyCheckinObject: IExcelRow
    {
        public int Id; 
        public byte Day; 
        public PropObject Prop; 
        public int Amount;

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = MetaFactory.ReadStreamInt(reader, 0);
            Day = MetaFactory.ReadStreamByte(reader, 1);
            string propName = (reader.GetValue(2).ToString());
            Amount = MetaFactory.ReadStreamInt(reader, 3);
             
            // The name match is exact and the first hit wins. If nothing matches, Prop keeps its
            // current value, which is null on a new object, and only a log line is written.
            var prop = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name == propName);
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
        /// Upsert by Id: a later row with the same Id overwrites the earlier entry and keeps its
        /// place in the list. Returns true in both branches.
        /// </summary>
        public bool Insert()
        {
            var ex = MetaTable<DailyCheckinObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (ex != null)
            {
                var index = MetaTable<DailyCheckinObject>.ItemList.IndexOf(ex);
                MetaTable<DailyCheckinObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<DailyCheckinObject>.Insert(this);
                return true;
            }
        }
    }
}
