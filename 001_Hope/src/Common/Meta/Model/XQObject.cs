/*
 * One 仙器 row of the meta tables, with helpers that name, price and roll its level-up, all
 * branching on Level. LoadFromReader reads a spreadsheet row, adds 20000 to the id and resolves
 * each 'name:value' gain against MetaTable<GainObject>, so gains can only be found once that table
 * is loaded. Insert replaces a row with the same PropTypeId in MetaTable<XQObject>; only a new row
 * also builds and registers a matching PropObject, while a replacement leaves the existing prop as
 * it was.
 */
using System;
using System.Collections.Generic;
using ExcelDataReader;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Model;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class XQObject : IExcelRow
    {
        /// <summary>
        /// Sheet id plus 20000, so sheet id 7 is stored as 20007; Insert subtracts 20000 again when
        /// naming the prop.
        /// </summary>
        public short PropTypeId;
        public string Name;
        public byte Level;
        public byte LevelLimit;
        public string Desc;
        public EquipmentPartTypeCode Part;
        public string Icon;
        public string Style;
        /// <summary>
        /// LoadFromReader sets Min equal to Max for each entry, so each range holds one fixed
        /// value.
        /// </summary>
        public List<GainRange> GainRanges = new List<GainRange>();



        /// <summary>
        /// Levels 2 to 6 get their own label; any other Level, including 0 or above 6, falls back
        /// to the level-1 label.
        /// </summary>
        public string DisplayName
        {
            get
            {
                
                var sLevel = "一阶仙器";
                if (Level == 2)
                {
                    sLevel = "二阶仙器";
                }
                else if (Level == 3)
                {
                    sLevel = "三阶仙器";
                }
                else if (Level == 4)
                {
                    sLevel = "四阶仙器";
                }
                else if (Level == 5)
                {
                    sLevel = "五阶仙器";
                }else if (Level == 6)
                {
                    sLevel = "六阶仙器";
                }

                return sLevel;
            }
        }
        /// <summary>
        /// Amount by level: 1 gives 1, 2 gives 5, 3 gives 10, 4 gives 20, 5 gives 50; any other
        /// level, including 6, gets 9999999.
        /// </summary>
        public int GetLevelUpBTAmount()
        {
            if (Level == 1)
            {
                return 1;
            }
            else if (Level == 2)
            {
                return 5;
            }
            else if (Level == 3)
            {
                return 10;
            }
            else if (Level == 4)
            {
                return 20;
            }
            else if (Level == 5)
            {
                return 50;
            }
            else
            {
                return 9999999;
            }
        }

        /// <summary>
        /// Silver cost by level, from 100000 at level 1 to 5000000 at level 5; any other level
        /// returns 999999999.
        /// </summary>
        public int GetLevelUpSilver()
        {
            if (Level == 1)
            {
                return 100000;
            }
            else if (Level == 2)
            {
                return 500000;
            }
            else if (Level == 3)
            {
                return 1000000;
            }
            else if (Level == 4)
            {
                return 2000000;
            }
            else if (Level == 5)
            {
                return 5000000;
            }
            else
            {
                return 999999999;
            }
        }

        public bool GetLevelUpRandomResult(Action<string> log)
        {
            // Seeding from a fresh Guid's hash gives each call its own Random instance and seed.
            var r = new Random(Guid.NewGuid().GetHashCode());
            // Next(1, 10000) excludes its upper bound, so rInt is 1 to 9999 and every check
            // against 10000 below passes: levels 1 to 5 always return true.
            var rInt = r.Next(1, 10000);
            log?.Invoke("仙器升级 随机数=" + rInt + ",等级=" + Level);
            if (Level == 1)
            {
                if (rInt <= 10000)
                {
                    log?.Invoke("命中" + Level + "级");
                    return true;
                }
            }else if (Level == 2)
            {
                if (rInt <= 10000)
                {
                    log?.Invoke("命中" + Level + "级");

                    return true;
                }
            }
            else if (Level == 3)
            {
                if (rInt <= 10000)
                {
                    log?.Invoke("命中" + Level + "级");

                    return true;
                }
            }
            else if (Level == 4)
            {
                if (rInt <= 10000)
                {
                    log?.Invoke("命中" + Level + "级");

                    return true;
                }
            }
            else if (Level == 5)
            {
                if (rInt <= 10000)
                {
                    log?.Invoke("命中" + Level + "级");

                    return true;
                }
            }

            // Reached only when Level is outside 1 to 5.
            return false;
        }
        public void LoadFromReader(ExcelDataReader.IExcelDataReader reader, Action<string> log)
        {
            // ReadStreamShort result plus 20000, cast back to short, so 7 becomes 20007; sheet ids
            // above 12767 would not fit in a short.
            PropTypeId = (short)(MetaFactory.ReadStreamShort(reader, 0) + 20000);
            Name = reader.GetValue(1).ToString();
            Level = MetaFactory.ReadStreamByte(reader, 2);
            LevelLimit = MetaFactory.ReadStreamByte(reader,3);
            Desc = reader.GetValue(4).ToString();

            // On a failed parse TryParse leaves Part at the enum's default value; the row is only
            // logged and keeps loading.
            if (!Enum.TryParse(reader.GetValue(5).ToString(), out Part))
            {
                log?.Invoke("神兵部位错误，ID=" + PropTypeId);
            }

            Icon = reader.GetValue(6).ToString();
            // Column 8 may be null, in which case Style becomes an empty string instead of
            // throwing on ToString.
            if (reader.GetValue(8) != null)
            {
                Style = reader.GetValue(8).ToString();
            }
            else
            {
                Style = "";
            }
            // Column 7 holds 'name:value' pairs split on '|', so "A:30|B:20" gives two gains; an
            // entry without ':' or an empty cell leaves two with one element, and two[1] throws
            // IndexOutOfRangeException.
            var more = reader.GetValue(7).ToString().Split('|');
            foreach (var t in more)
            {
                var two = t.Split(':');
                var gainName = two[0];
                var value = Convert.ToInt32(two[1]);

                // The name must equal a GainObject.Name already in MetaTable<GainObject>;
                // unmatched names are logged and skipped.
                var gain =
                    MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Name == gainName);
                if (gain == null)
                {
                    log?.Invoke("未找到仙器的增益类型:" + gainName + ",id=" + PropTypeId);
                    continue;
                }
                var gainRange = new GainRange
                {
                    Gain = gain,
                    Min = value,
                    Max = value
                };
                // Appends without clearing first, so each load adds to whatever GainRanges already
                // holds.
                GainRanges.Add(gainRange);

            }
        }

        public bool Insert()
        {
            // A row with the same PropTypeId is replaced at its index and true is returned,
            // without touching the PropObject made on its first insert.
            var old = MetaTable<XQObject>.ItemList.FirstOrDefault(p => p.PropTypeId == PropTypeId);
            if (old != null)
            {
                var index = MetaTable<XQObject>.ItemList.IndexOf(old);
                MetaTable<XQObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<XQObject>.Insert(this);

                // The prop takes PropTypeId as its Id, tying it to this row, and its Name appends
                // the sheet id, so PropTypeId 20007 gives Name followed by 7.
                var prop = new PropObject
                {
                    Id = PropTypeId,
                    Name = Name + (PropTypeId - 20000),
                    Desc = Desc,
                    FunctionTypeName = "仙器",
                    Icon = Icon,
                    Stack = 1,
                    Enable = true,
                    Quality = QualityTypeCode.金色,
                    TradeSupport = false, //装备不可交易
                    Category1 = "仙器"
                };
                prop.FromItems.Add(new PropFromItem
                {
                    FromCode = PropFromCode.挑战神将,
                    Icon = "随机神兵"
                });

                // Sell price triples per level, from 40000 at level 1 through 120000, 360000 and
                // 1080000 to 3240000 at level 5; any other level leaves SellPrice as PropObject
                // sets it.
                if (Level == 1)
                {
                    prop.SellPrice = 40000;
                }
                else if (Level == 2)
                {
                    prop.SellPrice = 120000;
                }
                else if (Level == 3)
                {
                    prop.SellPrice = 360000;
                }
                else if (Level == 4)
                {
                    prop.SellPrice = 1080000;
                }
                else if (Level == 5)
                {
                    prop.SellPrice = 3240000;
                }

                prop.ActionCodes.Add(PropMenuCode.查看信息);
                prop.ActionCodes.Add(PropMenuCode.升级);
                prop.ActionCodes.Add(PropMenuCode.炼化);
                prop.ActionCodes.Add(PropMenuCode.注入法力);
                // 兑换升级 is added only for levels below 5, after the four actions every new prop
                // gets.
                if (Level < 5)
                {
                    prop.ActionCodes.Add(PropMenuCode.兑换升级);
                }
                MetaTable<PropObject>.Insert(prop);
                return true;
            }
        }


    }
}
