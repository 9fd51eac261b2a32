/*
 * Loads one exchange entry from a spreadsheet row: a quality label, a prop found by name, an
 * amount, a price and a limit. The entry is then upserted into the shared table by Id. The prop
 * lookup reads the PropObject table, so that table has to be filled before these rows are read.
 */
using ExcelDataReader;
using Hope.Common.Meta;
using System;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class LotteryExchangeObject : IExcelRow
    {
        public int Id;
        public string Quality; 
        public PropObject Prop; 
        public int Amount; 
        public int Price; 
        public int Limit; 


        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = MetaFactory.ReadStreamInt(reader, 0);
            Quality = reader.GetValue(1).ToString();
            string propName = reader.GetValue(2).ToString();
            Amount = MetaFactory.ReadStreamInt(reader, 3); 

            // Exact, first-match name lookup. A missing prop is logged and Prop stays null, but
            // loading goes on, so Price and Limit are still read from columns 4 and 5.
            var prop = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name == propName);
            if (prop == null)
            {
                log("LotteryExchangeObject not found prop name " + propName);
            }
            else
            {
                Prop = prop;
            }

            Price = MetaFactory.ReadStreamInt(reader, 4);
            Limit = MetaFactory.ReadStreamInt(reader, 5);
        }

        /// <summary>
        /// A row with the same Id replaces the existing entry at its index; a new Id is appended.
        /// The result is true either way.
        /// </summary>
        public bool Insert()
        {
            var ex = MetaTable<LotteryExchangeObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (ex != null)
            {
                var index = MetaTable<LotteryExchangeObject>.ItemList.IndexOf(ex);
                MetaTable<LotteryExchangeObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<LotteryExchangeObject>.Insert(this);
                return true;
            }
        }
    }
}
