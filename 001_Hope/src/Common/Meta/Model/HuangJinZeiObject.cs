/*
 * Holds one enemy faction row. LoadFromReader turns a '#'-separated list of ids into PveAiObject
 * entries from MetaTable<PveAiObject>, which must already be loaded, and Insert upserts the row by
 * Id.
 */
using ExcelDataReader;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// 静态恶魔岛敌人数据
    /// </summary>
    [Serializable]
    public class HuangJinZeiObject: IExcelRow
    {
        public short Id;
        public string FactionName;
        /// <summary>
        /// LoadFromReader only appends to this list, so loading the same object twice doubles the
        /// list.
        /// </summary>
        public List<PveAiObject> AiGroup = new List<PveAiObject>();

        public int GoldAmount;

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = Convert.ToInt16(reader.GetValue(0).ToString());
            FactionName = reader.GetValue(1).ToString();
            var group = reader.GetValue(2).ToString();
            // For example, "3#7" looks up ids 3 and 7 in that order. An id with no match appends
            // null, and a non-numeric part throws from Convert.ToInt32.
            var strs = group.Split('#');
            foreach (var item in strs)
            {
                var ai = MetaTable<PveAiObject>.ItemList.FirstOrDefault(p => p.Id == Convert.ToInt32(item));
                AiGroup.Add(ai);
            }
            GoldAmount = Convert.ToInt32(reader.GetValue(3).ToString());
        }



        #region 插入或更新服务器
        public bool Insert()
        {
            HuangJinZeiObject meta = MetaTable<HuangJinZeiObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (meta != null)
            {
                int index = MetaTable<HuangJinZeiObject>.ItemList.IndexOf(meta);
                MetaTable<HuangJinZeiObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<HuangJinZeiObject>.Insert(this);
            return true;
        }
        #endregion
    }
}
