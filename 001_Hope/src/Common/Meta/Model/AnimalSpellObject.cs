/*
 * Describes one attribute skill row. LoadFromReader copies columns 0 to 6 as text and converts
 * only Id and Stack to int, and Insert upserts the row into MetaTable<AnimalSpellObject> by Id.
 */
using ExcelDataReader;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class AnimalSpellObject : IExcelRow
    {
        public AnimalSpellObject()
        {
        }
        public int Id;

        /// <summary>
        /// 属性名称
        /// </summary>
        public string PropName;
        /// <summary>
        /// 技能名称
        /// </summary>
        public string SpellName;
        /// <summary>
        /// 技能描述
        /// </summary>
        public string ShortDesc;
        /// <summary>
        /// 技能描述（完整）
        /// </summary>
        public string FullDesc;
        /// <summary>
        /// Level is kept as the raw cell text and is not parsed as a number.
        /// </summary>
        public string Level;
        /// <summary>
        /// 经验 用于战斗技能生成
        /// </summary>
        public int Stack = 1;

        /// <summary>
        /// 按条件读表
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="log"></param>
        /// <returns></returns>
        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            this.Id = Convert.ToInt32(reader.GetValue(0).ToString());
            this.PropName = reader.GetValue(1).ToString();
            this.SpellName = reader.GetValue(2).ToString();
            this.ShortDesc = reader.GetValue(3).ToString();
            this.FullDesc = reader.GetValue(4).ToString();
            this.Level = reader.GetValue(5).ToString();
            this.Stack = Convert.ToInt32(reader.GetValue(6).ToString());
        }

        #region 插入或更新服务器
        /// <summary>
        /// Replaces an entry with the same Id in place, or appends the row. It always returns true.
        /// </summary>
        public bool Insert()
        {
            AnimalSpellObject meta = MetaTable<AnimalSpellObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (meta != null)
            {
                int index = MetaTable<AnimalSpellObject>.ItemList.IndexOf(meta);
                MetaTable<AnimalSpellObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<AnimalSpellObject>.Insert(this);
            return true;
        }
        #endregion
    }
}
