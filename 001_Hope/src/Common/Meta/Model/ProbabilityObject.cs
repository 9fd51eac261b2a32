/*
 * Loads probability-based output settings from spreadsheet rows, each tied to a prop found by name
 * in the PropObject table, and upserts them by Id. Rate and probability values are stored as the
 * raw integers from the sheet.
 */
using ExcelDataReader;
using Hope.Common.Meta;
using System;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// 概率产出
    /// </summary>
    [Serializable]
    public class ProbabilityObject: IExcelRow
    {
        //必须配置的字段 main_key
        public int Id;
        //以下是分析字段 probabilityparams
        public PropObject Prop;//道具
        public int amountPerHour;//每小时的产量
        public int amountPerDay;//每天产量

        public int firstHitProbability;// 50=0.5% 第一次命中概率
        public int reducePercent;// 90/100
        public int plusPercent;// 11/10
        public int plusCount;
        public bool isGlobal;


        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        { 
            Id= Convert.ToInt32(reader.GetValue(0).ToString());
            // The prop must exist. With no match, only Id has been set; the error is logged and
            // the method returns, leaving every other field at its default of zero, null or false.
            var prop = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name == reader.GetValue(1).ToString());
            if (prop == null)
            {
                log?.Invoke("load ProbabilityObject error :" + Id);
                return;
            }
            // Repeats the lookup above with the same name, so Prop gets the same first match.
            Prop = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name == reader.GetValue(1).ToString());
            amountPerHour = Convert.ToInt32(reader.GetValue(2).ToString());
            amountPerDay = Convert.ToInt32(reader.GetValue(3).ToString());

            firstHitProbability = Convert.ToInt32(reader.GetValue(4).ToString());
            reducePercent = Convert.ToInt32(reader.GetValue(5).ToString());
            plusPercent = Convert.ToInt32(reader.GetValue(6).ToString());
            plusCount = Convert.ToInt32(reader.GetValue(7).ToString());
            // The text is lowercased before the compare, so 'TRUE' or 'True' count as true. Any
            // other text, including an empty cell, gives false.
            string is_global = reader.GetValue(8).ToString().ToLower();
            isGlobal =("true".Equals(is_global));
        }

        /// <summary>
        /// A second row with the same Id replaces the first in place. Returns true in either
        /// branch.
        /// </summary>
        public bool Insert()
        {
            var ex = MetaTable<ProbabilityObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (ex != null)
            {
                var index = MetaTable<ProbabilityObject>.ItemList.IndexOf(ex);
                MetaTable<ProbabilityObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<ProbabilityObject>.Insert(this);
                return true;
            }
        }
    }
}
