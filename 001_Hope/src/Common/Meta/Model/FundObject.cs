/*
 * Holds one fund plan row and the network shape of a fund entry. FundObject reads the id,
 * principal, monthly rate, daily and monthly returns, monthly profit and name from columns 0 to 6,
 * then upserts itself into MetaTable<FundObject> by Id. FundItemContract carries the same plan
 * values together with remaining days, a pending amount, profit and an active flag, and each
 * property is tagged with a NetworkDataMember code.
 */
using ExcelDataReader;
using Hope.Common.Protocol;
using System;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class FundObject : IExcelRow
    {

        public byte Id;
        /// <summary>
        /// 投资本金
        /// </summary>
        public int Price;
        /// <summary>
        /// 月化比率
        /// </summary>
        public int MonthRate;
        /// <summary>
        /// 日返还钻石
        /// </summary>
        public int DayReturn;
        /// <summary>
        /// 月返还钻石
        /// </summary>
        public int MonthReturn;

        /// <summary>
        /// 月盈利
        /// </summary>
        public int MonthProfit;


        public string Name;

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            // Convert.ToByte throws for ids outside 0 to 255, and the other numeric columns must
            // fit an int.
            this.Id = Convert.ToByte(reader.GetValue(0).ToString());
            this.Price = Convert.ToInt32(reader.GetValue(1).ToString());
            this.MonthRate = Convert.ToInt32(reader.GetValue(2).ToString());
            this.DayReturn = Convert.ToInt32(reader.GetValue(3).ToString());
            this.MonthReturn = Convert.ToInt32(reader.GetValue(4).ToString());
            this.MonthProfit = Convert.ToInt32(reader.GetValue(5).ToString());
            this.Name = reader.GetValue(6).ToString();

        }

        #region 插入或更新服务器
        /// <summary>
        /// Replaces an entry with the same Id in place, or appends the row. It always returns true.
        /// </summary>
        public bool Insert()
        {
            FundObject meta = MetaTable<FundObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (meta != null)
            {
                int index = MetaTable<FundObject>.ItemList.IndexOf(meta);
                MetaTable<FundObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<FundObject>.Insert(this);
            return true;
        }
        #endregion
    }

    /// <summary>
    /// A plain property bag with no loader. Its codes run from 1 to 10 in declaration order, one
    /// per property, with no repeats.
    /// </summary>
    public class FundItemContract
    {
        [NetworkDataMember(Code = 1)]
        public byte Id { get; set; }
        [NetworkDataMember(Code = 2)]
        public int Price { get; set; }
        [NetworkDataMember(Code = 3)]
        public int MonthRate { get; set; }
        [NetworkDataMember(Code = 4)]
        public int DayReturn { get; set; }
        [NetworkDataMember(Code = 5)]
        public int MonthReturn { get; set; }

        /// <summary>
        /// 剩余天数
        /// </summary>
        [NetworkDataMember(Code = 6)]
        public int RemainAmount { get; set; }

        /// <summary>
        /// 待领取
        /// </summary>
        [NetworkDataMember(Code = 7)]
        public int PendingAmount { get; set; }

        /// <summary>
        /// Profit and Active have no matching column in FundObject.
        /// </summary>
        [NetworkDataMember(Code = 8)]
        public int Profit { get; set; }

        [NetworkDataMember(Code = 9)]
        public string Name { get; set; }
        [NetworkDataMember(Code = 10)]
        public bool Active { get; set; }


    }


}
