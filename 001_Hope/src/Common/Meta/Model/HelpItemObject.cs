/*
 * Holds one help entry, read as id, category, title and content from columns 0 to 3.
 */
using ExcelDataReader;
using System;
using System.Linq;
namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class HelpItemObject:IExcelRow
    {
        public int Id;
        public string Category;
        public string SubCategory;
        public string Title;
        public string Content;


        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = MetaFactory.ReadStreamInt(reader, 0);
            Category = reader.GetString(1);
            Title = reader.GetString(2);
            Content = reader.GetString(3);
        }

        #region 插入或更新服务器
        /// <summary>
        /// Unlike the other tables, a duplicate Id is not replaced. The first entry stays and false
        /// is returned.
        /// </summary>
        public bool Insert()
        {
            HelpItemObject meta = MetaTable<HelpItemObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (meta != null)
            {
                return false;
            }
            MetaTable<HelpItemObject>.Insert(this);
            return true;
        }
        #endregion
    }
}
