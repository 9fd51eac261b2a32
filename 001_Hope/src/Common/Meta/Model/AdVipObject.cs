/*
 * Parses one row of the ad privilege workbook and stores it by Id, so a later row with the same Id
 * replaces an earlier one.
 */
using System;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class AdVipObject : IExcelRow
    {
        public int Id;
        public string Name;
        public string Desc;
        public string Icon;
        public int Order;
        public int LimitAmount;
        public string Type;
        public string AwardType;
        public string RequestAdId;
        public bool Enable;
        public int AdValue;

        public void LoadFromReader(ExcelDataReader.IExcelDataReader reader, Action<string> log)
        {
            // Id and the text columns are read through ToString, so empty cells there throw.
            // Order, LimitAmount and AdValue fall back to 0 through ReadStreamInt.
            this.Id = Convert.ToInt32(reader.GetValue(0).ToString());
            this.Name = reader.GetValue(1).ToString();
            this.Desc = reader.GetValue(2).ToString();
            this.Icon = reader.GetValue(3).ToString();
            this.Order = reader.ReadStreamInt(4);
            this.LimitAmount = reader.ReadStreamInt(5);
            this.Type = reader.GetValue(6).ToString();
            this.AwardType = reader.GetValue(7).ToString();
            this.RequestAdId = reader.GetValue(8).ToString();
            // Enable is set only by the exact text 是; anything else leaves it false.
            if (reader.GetValue(9).ToString() == "是")
            {
                this.Enable = true;
            }
            this.AdValue = reader.ReadStreamInt(10);
        }

        public bool Insert()
        {
            // A row with the same Id is replaced in place, and both paths report success to
            // LoadStream.
            var item = MetaTable<AdVipObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (item != null)
            {
                int index = MetaTable<AdVipObject>.ItemList.IndexOf(item);
                MetaTable<AdVipObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<AdVipObject>.Insert(this);
            return true;
        }
    }
}
