/*
 * Turns one spreadsheet row into a shop listing and stores it in the ShopItemObject table, keyed
 * by Id. The item is matched by name in the PropObject table, so that table must be loaded first.
 * The currency is parsed from its enum name. The global, personal, daily, weekly, monthly and
 * lifetime limits are read next. The four period limits are then reduced to a single QuotaType and
 * QuotaValue by a fixed priority order.
 */
using ExcelDataReader;
using Hope.Common.Code;
using Hope.Common.Model;
using System;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class ShopItemObject : IExcelRow
    {
        /// <summary>
        /// 记录ID
        /// </summary>
        public int Id;
        /// <summary>
        /// 1.物品
        /// </summary>
        public PropObject PropMeta;
        /// <summary>
        /// 2.负责人
        /// </summary>
        public String SellerName;
        /// <summary>
        /// 3.货币类型
        /// </summary>
        public CurrencyTypeCode CurrencyType;
        /// <summary>
        /// 4.价格
        /// </summary>
        public Int32 Price;
        /// <summary>
        /// 5.商店
        /// </summary>
        public String ShopName;
        /// <summary>
        /// 6.全服限购
        /// </summary>
        public Int32 GlobalMax;
        /// <summary>
        /// 7.个人限购 
        /// </summary>
        public Int32 PersonalMax;
        /// <summary>
        /// 8.排序
        /// </summary>
        public Byte Order;
        /// <summary>
        /// 每日限购
        /// </summary>
        public int 每日限购;
        /// <summary>
        /// 每周限购
        /// </summary>
        public int 每周限购;
        /// <summary>
        /// 每月限购
        /// </summary>
        public int 每月限购;
        /// <summary>
        /// 终身限购
        /// </summary>
        public int 终身限购;

        /// <summary>
        /// Both quota fields are derived at the end of LoadFromReader from the four period limits.
        /// They are not read from any column.
        /// </summary>
        public int QuotaValue;
        public ShopQuotaType QuotaType;

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = System.Convert.ToInt32(reader.GetValue(0).ToString());
            string propName = reader.GetValue(1).ToString();
            var seller = reader.GetValue(2).ToString();
            var currencyName = reader.GetValue(3).ToString();
            var price = System.Convert.ToInt32(reader.GetValue(4).ToString());
            this.ShopName = reader.GetValue(5).ToString();

            // The item is matched by exact name, so when two props share a name the first one
            // wins.
            var prop = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name == propName);
            if (prop == null)
            {
                // An early return leaves Id and ShopName set but PropMeta null and all limits at
                // zero. log is called without a null check.
                log("商店物品 未找到 " + propName);
                return;
            }
            CurrencyTypeCode curencyType;
            // An unknown currency also returns early. Here too PropMeta is never assigned, even
            // though the item was found.
            if (!Enum.TryParse<CurrencyTypeCode>(currencyName, out curencyType))
            {
                log("商店物品 错误的货币 " + currencyName);
                return;
            }
            this.PropMeta = prop;
            this.SellerName = seller;
            this.CurrencyType = curencyType;
            this.Price = price;
            // Each limit cell must be numeric, and Order must fit a byte. Otherwise Convert throws
            // and the row fails.
            this.GlobalMax = System.Convert.ToInt32(reader.GetValue(6).ToString());
            this.PersonalMax = System.Convert.ToInt32(reader.GetValue(7).ToString());
            this.Order = System.Convert.ToByte(reader.GetValue(8).ToString());
            this.每日限购 = System.Convert.ToInt32(reader.GetValue(9).ToString());
            this.每周限购 = System.Convert.ToInt32(reader.GetValue(10).ToString());
            this.每月限购 = System.Convert.ToInt32(reader.GetValue(11).ToString());
            this.终身限购 = System.Convert.ToInt32(reader.GetValue(12).ToString());
            // These calls come after the four period limits are assigned, because both read those
            // fields.
            this.QuotaType = this.GetShopQuotaType();
            this.QuotaValue = this.GetShopQuotaValue();
        }

        /// <summary>
        /// The first positive limit wins, in the order day, week, month, lifetime. For example, day
        /// 0, week 3 and month 10 give 周限购, and the month limit is ignored. Zero or negative limits
        /// count as no limit.
        /// </summary>
        public ShopQuotaType GetShopQuotaType()
        {
            if (每日限购 > 0) return ShopQuotaType.日限购;
            else if (每周限购 > 0) return ShopQuotaType.周限购;
            else if (每月限购 > 0) return ShopQuotaType.月限购;
            else if (终身限购 > 0) return ShopQuotaType.终身限购;
            else return ShopQuotaType.无限购;
        }

        /// <summary>
        /// This checks the limits in the same order as GetShopQuotaType, so the value returned
        /// always belongs to the type returned. It gives 0 for 无限购.
        /// </summary>
        public int GetShopQuotaValue()
        {
            if (每日限购 > 0) return 每日限购;
            else if (每周限购 > 0) return 每周限购;
            else if (每月限购 > 0) return 每月限购;
            else if (终身限购 > 0) return 终身限购;
            else return 0;
        }

        public bool Insert()
        {
            // Insert replaces an entry with the same Id in place, or appends otherwise. Both paths
            // return true.
            var find = MetaTable<ShopItemObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (find != null)
            {
                var index = MetaTable<ShopItemObject>.ItemList.IndexOf(find);
                MetaTable<ShopItemObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<ShopItemObject>.Insert(this);
            return true;
        }
    }
}
