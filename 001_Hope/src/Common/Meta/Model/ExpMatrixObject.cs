/*
 * Holds one level row of experience requirements for characters, animals and buddies, each split
 * into stages 0 to 5 and keyed by stage number. LoadFromReader reads the level and six long values
 * per group, and Insert upserts the row into MetaTable<ExpMatrixObject> by Id.
 */
using ExcelDataReader;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class ExpMatrixObject : IExcelRow
    {
        public int Id;

        public int Level;
        /// <summary>
        /// Keys are stage bytes 0 to 5, and values are the experience amounts read as long.
        /// </summary>
        public Dictionary<byte, long> CharacterStage = new Dictionary<byte, long>();
        public Dictionary<byte, long> AnimalStage = new Dictionary<byte, long>();
        public Dictionary<byte, long> BuddyStage = new Dictionary<byte, long>();

        /// <summary>
        /// Dictionary.Add throws on a key that is already present, so calling this twice on the
        /// same object fails at the first Add and each load needs a fresh instance. Non-numeric
        /// cells throw from Convert.ToInt64.
        /// </summary>
        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            this.Id = MetaFactory.ReadStreamInt(reader, 0);
            this.Level = MetaFactory.ReadStreamInt(reader, 1);
            // Columns 2 to 7 fill character stages 0 to 5 in order, so column 4 becomes stage 2.
            this.CharacterStage.Add(0, Convert.ToInt64(reader.GetValue(2).ToString()));
            this.CharacterStage.Add(1, Convert.ToInt64(reader.GetValue(3).ToString()));
            this.CharacterStage.Add(2, Convert.ToInt64(reader.GetValue(4).ToString()));
            this.CharacterStage.Add(3, Convert.ToInt64(reader.GetValue(5).ToString()));
            this.CharacterStage.Add(4, Convert.ToInt64(reader.GetValue(6).ToString()));
            this.CharacterStage.Add(5, Convert.ToInt64(reader.GetValue(7).ToString()));

            // Columns 8 to 13 fill animal stages 0 to 5 in the same order.
            this.AnimalStage.Add(0, Convert.ToInt64(reader.GetValue(8).ToString()));
            this.AnimalStage.Add(1, Convert.ToInt64(reader.GetValue(9).ToString()));
            this.AnimalStage.Add(2, Convert.ToInt64(reader.GetValue(10).ToString()));
            this.AnimalStage.Add(3, Convert.ToInt64(reader.GetValue(11).ToString()));
            this.AnimalStage.Add(4, Convert.ToInt64(reader.GetValue(12).ToString()));
            this.AnimalStage.Add(5, Convert.ToInt64(reader.GetValue(13).ToString()));


            this.BuddyStage.Add(0, Convert.ToInt64(reader.GetValue(8).ToString()));
            this.BuddyStage.Add(1, Convert.ToInt64(reader.GetValue(9).ToString()));
            this.BuddyStage.Add(2, Convert.ToInt64(reader.GetValue(10).ToString()));
            this.BuddyStage.Add(3, Convert.ToInt64(reader.GetValue(11).ToString()));
            this.BuddyStage.Add(4, Convert.ToInt64(reader.GetValue(12).ToString()));
            this.BuddyStage.Add(5, Convert.ToInt64(reader.GetValue(13).ToString()));
        }

        #region 插入或更新服务器
        /// <summary>
        /// Replaces an entry with the same Id in place, or appends the row. It always returns true.
        /// </summary>
        public bool Insert()
        {
            ExpMatrixObject meta = MetaTable<ExpMatrixObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (meta != null)
            {
                int index = MetaTable<ExpMatrixObject>.ItemList.IndexOf(meta);
                MetaTable<ExpMatrixObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<ExpMatrixObject>.Insert(this);
            return true;
        }
        #endregion
    }
}
