/*
 * Turns one spreadsheet row into a gain (attribute) definition and stores it in the GainObject
 * table, keyed by Id. GainType is derived by parsing Name as a GainTypeCode. ToPanelString formats
 * a value according to ShowType.
 */
using ExcelDataReader;
using Hope.Common.Code;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class GainObject : IExcelRow
    {
        public Byte Id;
        public string Name;
        public string ShowType;
        public GainTypeCode GainType;
        public string DisplayName;
        public string Desc;

        public void LoadFromReader(IExcelDataReader reader,Action<string> log)
        {
            this.Id = System.Convert.ToByte(reader.GetValue(0).ToString());
            // Name is trimmed because it is parsed as an enum here and matched by exact name in
            // the gain parsers.
            this.Name = reader.GetValue(1).ToString().Trim();
            this.ShowType = reader.GetValue(2).ToString();
            this.Desc = reader.GetString(3);
            this.DisplayName = reader.GetString(4);
            GainTypeCode gainType;
            // If Name is not a GainTypeCode member, GainType keeps its default value and the error
            // is logged.
            if (!Enum.TryParse<GainTypeCode>(Name,out gainType)){
                if (log != null) log("错误的增益类型: " + Name + this.Id.ToString());
            }
            else
            {
                this.GainType = gainType;
            }
        }

        public bool Insert()
        {
            var find = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (find != null)
            {
                var index = MetaTable<GainObject>.ItemList.IndexOf(find);
                MetaTable<GainObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<GainObject>.Insert(this);
            return true;
        }

        /// <summary>
        /// When ShowType is "百分比", the value is read as hundredths of a percent, so 1250 becomes
        /// "12.5%". InvariantCulture keeps '.' as the decimal mark. Any other ShowType returns the
        /// plain integer text.
        /// </summary>
        public string ToPanelString(int v)
        {
            string str = v.ToString();
            if(ShowType == "百分比")
            {
                str = (v / 100.0f).ToString(CultureInfo.InvariantCulture) + "%";
            }
            return str;
        }
    }
}
