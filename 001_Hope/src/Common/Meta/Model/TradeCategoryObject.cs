/*
 * Loads a trade market category from a spreadsheet row: names, icon, equipment part, level, the
 * price bounds and the fee settings. Insert replaces the entry with the same Id in place, or
 * appends it. A second class, TradeCategoryContract, defines a three-field network shape with id,
 * name and icon, but nothing in this file fills it.
 */
using System;
using System.Linq;
using Hope.Common.Model;
using ExcelDataReader;
using Hope.Common.Protocol;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class TradeCategoryObject : IExcelRow
    {
        public short Id;
        public string CategoryName;
        public string SubCategoryName;
        public string SubIcon;
        public EquipmentPartTypeCode Part;
        public byte Level;
        public int SuggestPrice;
        public int MinPrice;
        public int MaxPrice;
        public int AvgPrice;
        public byte TransactionTax;
        public int ServiceCharge;
        public int PublicityDuration;

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = Convert.ToInt16(reader.GetValue(0).ToString());
            CategoryName = reader.GetValue(1).ToString();
            SubCategoryName = reader.GetValue(2).ToString();
            SubIcon = reader.GetValue(3).ToString();
            // Part is set to Nil before parsing, so unknown part text leaves Nil without logging.
            // SBObject instead logs on the same failure.
            Part = EquipmentPartTypeCode.Nil;
            if (Enum.TryParse<EquipmentPartTypeCode>(reader.GetValue(4).ToString(), out EquipmentPartTypeCode p))
            {
                Part = p;
            }

            // Convert.ToByte throws OverflowException outside 0–255. This matters for Level and
            // TransactionTax, and every numeric column throws on empty or non-numeric text.
            Level = Convert.ToByte(reader.GetValue(5).ToString());
            SuggestPrice = Convert.ToInt32(reader.GetValue(6).ToString());
            MinPrice = Convert.ToInt32(reader.GetValue(7).ToString());
            MaxPrice = Convert.ToInt32(reader.GetValue(8).ToString());
            AvgPrice = Convert.ToInt32(reader.GetValue(9).ToString());
            TransactionTax = Convert.ToByte(reader.GetValue(10).ToString());
            ServiceCharge = Convert.ToInt32(reader.GetValue(11).ToString());
            PublicityDuration = Convert.ToInt32(reader.GetValue(12).ToString());
        }

        public bool Insert()
        {
            var exist = MetaTable<TradeCategoryObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (exist != null)
            {
                var index = MetaTable<TradeCategoryObject>.ItemList.IndexOf(exist);
                MetaTable<TradeCategoryObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<TradeCategoryObject>.Insert(this);
                return true;
            }
        }
    }

    /// <summary>
    /// Properties are numbered 1 to 3 by NetworkDataMember. The contract carries only Id, Name and
    /// Icon, not the price or fee fields.
    /// </summary>
    public class TradeCategoryContract
    {
        [NetworkDataMember(Code = 1)]
        public short Id { get; set; }

        [NetworkDataMember(Code = 2)]
        public string Name { get; set; }

        [NetworkDataMember(Code = 3)]
        public string Icon { get; set; }
    }
}
