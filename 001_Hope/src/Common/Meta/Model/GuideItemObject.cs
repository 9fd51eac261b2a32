/*
 * Holds one step of a tutorial guide. LoadFromReader reads the ids, graph and node names, message,
 * a position word, type, a force-click flag, related info and a note, and maps the position and
 * flag text to typed values. Insert upserts the step into MetaTable<GuideItemObject> by Id.
 */
using ExcelDataReader;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class GuideItemObject : IExcelRow
    {

        public short Id;
        public short GroupId;
        public string GraphName;
        public string NodeName;

        public String Message;

        public GuideItemPosition Position;
        public string Type;

        public bool ForceClickTarget;

        public string RelatedInfo;

        public string Note;

        /// <summary>
        ///  模型快速复制，无需读表处理
        /// </summary>
        public List<string> FastCopyList = new List<string>();

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {

            this.Id = Convert.ToInt16(reader.GetValue(0).ToString());
            // GroupId passes through Convert.ToByte, so a group above 255 throws even though the
            // field is short.
            this.GroupId = Convert.ToByte(reader.GetValue(1).ToString());
            this.GraphName = reader.GetValue(2).ToString();
            this.NodeName = reader.GetValue(3).ToString();
            this.Message = reader.GetValue(4).ToString();

            var position = reader.GetValue(5).ToString();

            // Any text other than 上 or 中, empty text included, becomes 下.
            this.Position = GuideItemPosition.下;
            if (position == "上")
                this.Position = GuideItemPosition.上;
            else if (position == "中")
                this.Position = GuideItemPosition.中;

            // The text NA stands for no graph or node and is stored as an empty string.
            if (GraphName == "NA")
            {
                GraphName = "";
            }
            if (NodeName == "NA")
            {
                NodeName = "";
            }
            this.Type = reader.GetValue(6).ToString();
            // Only the exact text 是 forces the click.
            this.ForceClickTarget = reader.GetValue(7).ToString() == "是";
            // A null cell in column 8 becomes an empty string.
            this.RelatedInfo = reader.GetValue(8) == null ? "" : reader.GetValue(8).ToString();
            this.Note = reader.GetValue(9).ToString();
        }

        #region 插入或更新服务器
        /// <summary>
        /// Replaces an entry with the same Id in place, or appends the row. It always returns true.
        /// </summary>
        public bool Insert()
        {
            GuideItemObject meta = MetaTable<GuideItemObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (meta != null)
            {
                int index = MetaTable<GuideItemObject>.ItemList.IndexOf(meta);
                MetaTable<GuideItemObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<GuideItemObject>.Insert(this);
            return true;
        }
        #endregion
    }
}
