/*
 * Holds one city row. LoadFromReader reads the id, texts, group and category enums, score, icon
 * and award text, resolves the key prop by name in MetaTable<PropObject>, which must already be
 * loaded, and then reads the prop timing and cap. Insert upserts the row into
 * MetaTable<CityObject> by Id.
 */
using ExcelDataReader;
using Hope.Common.Code;
using System;
using System.Linq;
using Hope.Common.Model;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class CityObject : IExcelRow
    {

        public short Id;
        public string Name;
        public string LeaderName;
        public string Desc;
        public Vector Position;
        public CityGroupTypeCode Group;
        public CityCategoryTypeCode Category;

        public string Icon;
        public int Score;
        public string AwardContent;
        public PropObject KeyProp;
        public int PropMakeSecond;
        public int MaxPropAmount;

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {

            this.Id = MetaFactory.ReadStreamShort(reader, 0);
            this.Name = reader.GetValue(1).ToString();
            this.LeaderName = reader.GetValue(2).ToString();
            this.Desc = reader.GetValue(3).ToString();
            CityGroupTypeCode group;
            // Group or category text that does not parse leaves the enum default, and nothing is
            // logged.
            if (Enum.TryParse(reader.GetValue(4).ToString(), out group))
            {
                this.Group = group;
            }

            CityCategoryTypeCode category;
            if (Enum.TryParse(reader.GetValue(5).ToString(), out category))
            {
                this.Category = category;
            }
 

            // Score comes from column 6 and Icon from column 7, the reverse of the field order.
            this.Score = MetaFactory.ReadStreamInt(reader, 6);
            this.Icon = reader.GetValue(7).ToString();

            this.AwardContent = reader.GetValue(8).ToString();
            var propName = reader.GetValue(9).ToString();
            // A prop name with no match is logged and KeyProp stays null. The remaining columns
            // still load.
            this.KeyProp = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name == propName);
            if (this.KeyProp == null)
            {
                log?.Invoke("城池 道具错误 " + propName);
            }
            this.PropMakeSecond = MetaFactory.ReadStreamInt(reader, 10);
            this.MaxPropAmount = MetaFactory.ReadStreamInt(reader, 11);


        }


        #region 插入或更新服务器
        /// <summary>
        /// Replaces an entry with the same Id in place, or appends the row. It always returns true.
        /// </summary>
        public bool Insert()
        {
            CityObject meta = MetaTable<CityObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (meta != null)
            {
                int index = MetaTable<CityObject>.ItemList.IndexOf(meta);
                MetaTable<CityObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<CityObject>.Insert(this);
            return true;
        }
        #endregion
    }
}
