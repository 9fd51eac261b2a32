/*
 * Holds one row of the achievement workbook and stores it in the achievement table. LoadFromReader
 * reads eight columns in a fixed order. Insert replaces any entry with the same Id, so a later row
 * or a reload wins over an earlier one.
 */
using Hope.Common.Model;
using Hope.Common.Protocol;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class AchievementObject : IExcelRow
    {
        public int Id;
        public AchievementType AchievementType;
        public string Desc;
        public int TargetAmount;

        public List<IntIntItem> Props;
        public int Score;
        public int Order;
        public string GuideStr;
        /// <summary>
        /// Shared by all rows. It collects type names that failed to parse, so each name is logged
        /// only once per process.
        /// </summary>
        public static List<string> aList = new List<string>();
        public void LoadFromReader(ExcelDataReader.IExcelDataReader reader, Action<string> log)
        {
            // Parsed as Int16 although the field is an int, so Ids above 32767 throw.
            this.Id = Convert.ToInt16(reader.GetValue(0).ToString());
            var arrType = reader.GetValue(1).ToString();
            AchievementType pType;
            if (Enum.TryParse<AchievementType>(arrType, out pType))
            {
                this.AchievementType = pType;
            }
            else
            {
                // A repeated unknown type returns here with only Id set, and LoadStream still
                // inserts the object. The first occurrence of a name is logged, and that row
                // continues with the default AchievementType.
                if (aList.Contains(arrType))
                {
                    return;
                }
                else
                {
                    aList.Add(arrType);
                    log?.Invoke(arrType + ",");
                }
            }
            this.Desc = reader.GetValue(2).ToString();
            this.TargetAmount = Convert.ToInt32(reader.GetValue(3).ToString());
            this.Props = CommonTools.ParsePropList(reader.GetValue(4).ToString());
            this.Score = Convert.ToInt32(reader.GetValue(5).ToString());
            this.Order = Convert.ToInt32(reader.GetValue(6).ToString());
            this.GuideStr = reader.GetValue(7).ToString();
        }

        public bool Insert()
        {
            // Replaces the entry in place, keeping its position in the list; Insert always returns
            // true.
            var item = MetaTable<AchievementObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (item != null)
            {
                int index = MetaTable<AchievementObject>.ItemList.IndexOf(item);
                MetaTable<AchievementObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<AchievementObject>.Insert(this);
            return true;
        }


    }
}
