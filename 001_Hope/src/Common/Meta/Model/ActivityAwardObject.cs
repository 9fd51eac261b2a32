/*
 * Parses one row of the activity reward workbook and stores it by Id. Column 4 lists fixed reward
 * items. Column 5 lists candidates for a single weighted pick, which are turned into consecutive
 * numeric ranges that together cover the total weight.
 */
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class ActivityAwardObject : IExcelRow
    {
        public int Id;
        public string Name;
        public string GroupName;
        public int ProgressId;
        public List<RandomPropItem> RandomMultiplePropList = new List<RandomPropItem>();
        public List<WeightPropItem> RandomSinglePropList = new List<WeightPropItem>();
        public int CharacterExp;
        public int AnimalExp;
        public bool AutoBind;

        public void LoadFromReader(ExcelDataReader.IExcelDataReader reader, Action<string> log)
        {
            try
            {
                Id = reader.ReadStreamInt(0);
                Name = reader.GetString(1);
                GroupName = reader.GetString(2).Trim();
                ProgressId = reader.ReadStreamInt(3);
                RandomMultiplePropList = MetaFactory.ParseRandomPropItem(reader.GetString(4), log);//物品奖励

                var list2 = MetaFactory.ParseRandomPropItem(reader.GetString(5), log);//随机物品奖励
                int allWeight = 0;
                foreach (var n in list2)
                {
                    allWeight += n.Weight;
                }

                // Gives each candidate a contiguous range over the cumulative weight. Weights 30
                // and 70 give ranges 1–30 and 31–100, so any number from 1 to the total falls in
                // exactly one range.
                int currIndex = 1;
                int allWeight2 = 0;
                foreach (var n in list2)
                {
                    allWeight2 += n.Weight;
                    RandomSinglePropList.Add(new WeightPropItem(n.Prop, currIndex, allWeight2, n.Min, n.Max));
                    currIndex = allWeight2 + 1;
                }
                CharacterExp = reader.ReadStreamInt(6);
                AnimalExp = reader.ReadStreamInt(7);
                // Binding is on only for the text 是; an empty cell or other text leaves AutoBind
                // false.
                if (reader.GetValue(8) != null && reader.GetValue(8).ToString() == "是")
                {
                    AutoBind = true;
                }
            }
            catch (Exception e)
            {
                // On failure, the fields read so far keep their values, and LoadStream still
                // passes this row to Insert.
                log?.Invoke("--- 解析任务奖励表失败 " + Id);
            }

        }

        public bool Insert()
        {
            // A row with the same Id replaces the existing entry in place. Both paths return true,
            // so every row counts as loaded.
            var item = MetaTable<ActivityAwardObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (item != null)
            {
                int index = MetaTable<ActivityAwardObject>.ItemList.IndexOf(item);
                MetaTable<ActivityAwardObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<ActivityAwardObject>.Insert(this);
            return true;
        }



    }

}
