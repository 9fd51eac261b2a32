/*
 * Loads an upgradeable item definition from a spreadsheet row, with per-level upgrade costs,
 * success odds and ranges of stat gains. LoadFromReader resolves gain names against
 * MetaTable<GainObject>, so that table must be filled first. Insert keys entries on PropTypeId,
 * which is the sheet id shifted by 15000. Only the first insert of a PropTypeId also creates a
 * matching PropObject in MetaTable<PropObject>, carrying the sell price and menu actions for its
 * level. Level drives DisplayName, both cost methods and the random upgrade roll; each of them
 * handles levels 1 to 5 as upgradeable and anything else as a terminal case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ExcelDataReader;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Model;
using MongoDB.Bson;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class SBObject : IExcelRow
    {
        public short PropTypeId;
        public string Name;
        public byte Level;
        public byte LevelLimit;
        public string Desc;
        public EquipmentPartTypeCode Part;
        public string Icon;
        public string Style;

        /// <summary>
        /// Filled only by LoadFromReader. Entries whose gain name is not found are left out, so the
        /// list can be shorter than column 7's entries.
        /// </summary>
        public List<GainRange> GainRanges = new List<GainRange>();

        /// <summary>
        /// Level 1 and any level outside 2–6 (0, 7 and up) fall through to the first literal.
        /// </summary>
        public string DisplayName
        {
            get
            {
                var result = "一级神兵";
                if (Level == 2)
                {
                    result = "二级神兵";
                }
                else if (Level == 3)
                {
                    result = "三级神兵";
                }
                else if (Level == 4)
                {
                    result = "四级神兵";
                }
                else if (Level == 5)
                {
                    result = "五级神兵";
                }
                else if (Level == 6)
                {
                    result = "六级神兵";
                }

                return result;
            }
        }

        /// <summary>
        /// Levels 1–5 each cost 1. Any other level returns 9999999, a sentinel that makes the
        /// upgrade unaffordable in practice.
        /// </summary>
        public int GetLevelUpBTAmount()
        {
            if (Level == 1)
            {
                return 1;
            }
            else if (Level == 2)
            {
                return 1;
            }
            else if (Level == 3)
            {
                return 1;
            }
            else if (Level == 4)
            {
                return 1;
            }
            else if (Level == 5)
            {
                return 1;
            }
            else
            {
                return 9999999;
            }
        }

        /// <summary>
        /// Levels 1–5 cost 100000. Any other level returns 999999999 as an unreachable price.
        /// </summary>
        public int GetLevelUpSilver()
        {
            if (Level == 1)
            {
                return 100000;
            }
            else if (Level == 2)
            {
                return 100000;
            }
            else if (Level == 3)
            {
                return 100000;
            }
            else if (Level == 4)
            {
                return 100000;
            }
            else if (Level == 5)
            {
                return 100000;
            }
            else
            {
                return 999999999;
            }
        }

        /// <summary>
        /// Returns true when the roll rm is at or below the level's threshold plus luckAmount. A
        /// negative luckAmount lowers the chance.
        /// </summary>
        public bool GetLevelUpRandomResult(Action<string> log, int luckAmount)
        {
            // The generator is seeded from a fresh Guid hash, so calls made in quick succession do
            // not share a time-based seed.
            var r = new Random(Guid.NewGuid().GetHashCode());
            // The upper bound is exclusive, so rm ranges from 1 to 9999.
            var rm = r.Next(1, 10000);
            log?.Invoke("神兵升级 随机数=" + rm.ToString() + ",等级=" + Level.ToString() + ",luckAmount=" + luckAmount);
            if (this.Level == 1)
            {
                // At level 1 with luckAmount ≥ 0 this always succeeds, because rm never exceeds
                // 9999.
                if (rm <= (10000 + luckAmount))
                {
                    log?.Invoke("命中" + this.Level.ToString() + "级,luckAmount=" + luckAmount.ToString());
                    return true;
                }
            }
            else if (this.Level == 2)
            {
                // Example: Level 2 with luckAmount 200 succeeds when rm ≤ 7000, which is 7000 of
                // the 9999 possible values (about 70%).
                if (rm <= (6800 + luckAmount))
                {
                    log?.Invoke("命中" + this.Level.ToString() + "级,luckAmount=" + luckAmount.ToString());
                    return true;
                }
            }
            else if (this.Level == 3)
            {
                if (rm <= (3300 + luckAmount))
                {
                    log?.Invoke("命中" + this.Level.ToString() + "级,luckAmount=" + luckAmount.ToString());
                    return true;
                }
            }
            else if (this.Level == 4)
            {
                if (rm <= (1600 + luckAmount))
                {
                    log?.Invoke("命中" + this.Level.ToString() + "级,luckAmount=" + luckAmount.ToString());
                    return true;
                }
            }
            else if (this.Level == 5)
            {
                if (rm <= (1000 + luckAmount))
                {
                    log?.Invoke("命中" + this.Level.ToString() + "级,luckAmount=" + luckAmount.ToString());
                    return true;
                }
            }

            // Levels other than 1–5, and failed rolls, end here. A level-6 item therefore never
            // upgrades, whatever its luck.
            return false;
        }

        /// <summary>
        /// Columns: 0 id, 1 name, 2 level, 3 level limit, 4 desc, 5 part, 6 icon, 7 gains, 8 style.
        /// </summary>
        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            // Example: sheet id 12 becomes PropTypeId 15012. Insert subtracts 15000 again to build
            // the item name. The result must fit in a short, so the sheet id can be at most 17767.
            this.PropTypeId = (short)(MetaFactory.ReadStreamShort(reader, 0) + 15000);
            this.Name = reader.GetValue(1).ToString();
            this.Level = MetaFactory.ReadStreamByte(reader, 2);
            this.LevelLimit = MetaFactory.ReadStreamByte(reader, 3);
            Desc = reader.GetValue(4).ToString();
            // If parsing fails, the out parameter leaves Part at default(EquipmentPartTypeCode),
            // and the row is still loaded after the log.
            if (!Enum.TryParse<EquipmentPartTypeCode>(reader.GetValue(5).ToString(), out Part))
            {
                log?.Invoke("神兵部位错误，ID=" + PropTypeId);
            }

            Icon = reader.GetValue(6).ToString();
            if (reader.GetValue(8) != null)
            {
                Style = reader.GetValue(8).ToString();
            }
            else
            {
                Style = "";
            }
            // Expected format is "gainName:min:max|gainName:min:max". An entry with fewer than
            // three ':' parts throws IndexOutOfRangeException, and a non-numeric min or max throws
            // FormatException, aborting the row.
            var ss = reader.GetValue(7).ToString().Split(new string[] { "|" }, StringSplitOptions.None);
            foreach (var s in ss)
            {
                var pair = s.Split(':');
                string gainName = pair[0];
                int minRange = Convert.ToInt32(pair[1]);
                int maxRange = Convert.ToInt32(pair[2]);
                // Gains are matched by exact Name. An unknown name is logged and skipped rather
                // than failing the row.
                GainObject gain = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Name == gainName);
                if (gain == null)
                {
                    log?.Invoke("未找到神兵的增益类型:" + gainName + ",id=" + PropTypeId);
                }
                else
                {
                    GainRange range = new GainRange();
                    range.Gain = gain;
                    range.Min = minRange;
                    range.Max = maxRange;
                    GainRanges.Add(range);
                }
            }
        }

        public bool Insert()
        {
            // PropTypeId, not a separate Id, is the key that decides replace versus append.
            var exist = MetaTable<SBObject>.ItemList.FirstOrDefault(p => p.PropTypeId == this.PropTypeId);
            if (exist != null)
            {
                var index = MetaTable<SBObject>.ItemList.IndexOf(exist);
                MetaTable<SBObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                // Only new entries reach this branch. Replacing an existing entry does not update
                // the PropObject created earlier.
                MetaTable<SBObject>.Insert(this);

                #region 创建该物品

                // Example: Name "X" with PropTypeId 15012 produces the item name "X12".
                PropObject prop = new PropObject
                {
                    Id = PropTypeId,
                    Name = Name + (PropTypeId - 15000).ToString(),
                    Desc = Desc,
                    FunctionTypeName = "神兵",
                    Icon = Icon,
                    Stack = 1,
                    Enable = true,
                    Quality = QualityTypeCode.红色,
                    TradeSupport = false,
                    Category1 = "神兵"
                };
                prop.FromItems.Add(new PropFromItem { FromCode = PropFromCode.挑战神将, Icon = "随机神兵" });
                // The price doubles per level, 20000·2^(Level−1): level 3 gives 80000. Any other
                // level leaves SellPrice at whatever PropObject initialises it to.
                if (Level == 1)
                {
                    prop.SellPrice = 20000;
                }
                else if (Level == 2)
                {
                    prop.SellPrice = 40000;
                }
                else if (Level == 3)
                {
                    prop.SellPrice = 80000;
                }
                else if (Level == 4)
                {
                    prop.SellPrice = 160000;
                }
                else if (Level == 5)
                {
                    prop.SellPrice = 320000;
                }

                prop.ActionCodes.Add(PropMenuCode.详细信息);
                prop.ActionCodes.Add(PropMenuCode.删除物品);
                prop.ActionCodes.Add(PropMenuCode.二次确认删除);
                prop.ActionCodes.Add(PropMenuCode.装备称号);
                prop.ActionCodes.Add(PropMenuCode.装备物品);
                // Matches GetLevelUpRandomResult, which can only succeed for levels 1–5. The
                // upgrade action is therefore offered only where a roll can pass.
                if (Level <= 5)
                {
                    prop.ActionCodes.Add(PropMenuCode.升级物品);
                }
                
                MetaTable<PropObject>.Insert(prop);

                #endregion

                return true;
            }
        }

    }

    /// <summary>
    /// Allowed range for one gain, taken from a "name:min:max" entry in the item's gain column.
    /// </summary>
    public class GainRange
    {
        public GainObject Gain;
        public int Min;
        public int Max;
    }
}
