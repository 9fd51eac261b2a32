/*
 * Loads one spreadsheet row of refining data: id, category, minimum level, equipment part and a
 * list of refine ranges, and can register the row in MetaTable<RefineAttributeObject>. Each range
 * links a GainObject found by name in MetaTable<GainObject>, so that table must be loaded first or
 * every entry is skipped. Problems after the id column are reported through the log callback
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using ExcelDataReader;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using System.Linq;

namespace Hope.Common.Model
{
    public class RefineAttributeObject:IExcelRow
    {
        public int Id;
        public string Category;
        public int LevelMin;
        public EquipmentPartTypeCode Part;
        public List<RefineRange> RefineRanges = new List<RefineRange>();

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            // This read is outside the try, so a failure here reaches the caller; Id is also used
            // in the catch message.
            Id = MetaFactory.ReadStreamInt(reader, 0);
            try
            {
                Category = reader.GetString(1);
                LevelMin = MetaFactory.ReadStreamInt(reader, 2);
                EquipmentPartTypeCode ePart;
                // If the text is not an EquipmentPartTypeCode name or number, Part keeps its
                // default value and loading goes on.
                if (Enum.TryParse(reader.GetValue(3).ToString(), out ePart))
                {
                    Part = ePart;
                }
                else
                {
                    log("RefineAttributeObject 错误的部位:"+reader.GetValue(3)?.ToString());
                }
                // Entries are split by '#', each as 'name=a-b-c-d-e'; for example
                // 'name=1-5-6-10-20' yields NormalMin 1, NormalMax 5, HighMin 6, HighMax 10,
                // Weight 20.
                var refines = reader.GetString(4);
                var refinesA = refines.Split(new[] {"#"}, StringSplitOptions.None);
                foreach (var refine in refinesA)
                {
                    var refineA = refine.Split(new[] { "=" }, StringSplitOptions.None);
                    var gainName = refineA[0];
                    var gain = MetaTable<GainObject>.ItemList.FirstOrDefault(p=>p.Name==gainName);
                    // An unknown gain name skips only that entry.
                    if (gain == null)
                    {
                        log("RefineAttributeObject 错误的炼化属性:"+gainName);
                        continue;
                    }
                    var ranges = refineA[1].Split(new[] {"-"},StringSplitOptions.None);
                    var normalMin = Convert.ToInt32(ranges[0]);
                    var normalMax = Convert.ToInt32(ranges[1]);
                    var highMin = Convert.ToInt32(ranges[2]);
                    var highMax = Convert.ToInt32(ranges[3]);
                    var weight = Convert.ToInt32(ranges[4]);
                    RefineRange rr = new RefineRange(){Gain = gain, NormalMin = normalMin, NormalMax = normalMax, HighMax = highMax, HighMin = highMin, Weight = weight};
                    RefineRanges.Add(rr);
                }
                
            }
            catch (Exception e)
            {
                // A malformed entry (no '=', fewer than five numbers, non-numeric text) stops the
                // loop and lands here; ranges added before it stay in RefineRanges.
                log("RefineAttributeObject 解析第"+Id+"行出错");
            }
           
        }

        /// <summary>
        /// Replaces an existing row with the same Id at its current position, otherwise appends;
        /// both paths return true.
        /// </summary>
        public bool Insert()
        {
            var item = MetaTable<RefineAttributeObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (item!=null)
            {
                var i = MetaTable<RefineAttributeObject>.ItemList.IndexOf(item);
                MetaTable<RefineAttributeObject>.ItemList[i] = this;
                return true;
            }
            else
            {
                MetaTable<RefineAttributeObject>.Insert(this);
                return true;
            }
        }
    }

    public class RefineRange
    {
        public GainObject Gain;

        public int NormalMin;

        public int NormalMax;

        public int HighMin;

        public int HighMax;

        public int Weight;

        /// <summary>
        /// WeightStart and WeightEnd are not set by LoadFromReader.
        /// </summary>
        public int WeightStart;

        public int WeightEnd;
    }
}
