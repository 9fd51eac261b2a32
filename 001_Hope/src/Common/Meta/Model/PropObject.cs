/*
 * Turns one spreadsheet row into a prop (item) definition and stores it in the PropObject table,
 * keyed by Id. "是" cells become booleans, and a pipe-separated cell becomes ActionCodes. A source
 * cell becomes PropFromItem entries, some of which are resolved through the ActivityObject and
 * NpcObject tables. DisplayName may replace Name with the name from the SBObject or XQObject
 * table. Color and ColorName turn Quality into a rich-text color tag.
 */
using ExcelDataReader;
using Hope.Common.Code;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class PropObject : IExcelRow
    {
        [MetaKey]
        public Int16 Id;
        public String Name;
        public String Icon;
        public String Desc;
        public bool SupportBattle;
        public bool Enable;
        public String FunctionTypeName;
        public QualityTypeCode Quality;
        public bool TradeSupport;
        public String Category1;
        public String Category2;
        public String Category3;
        public bool MarketSupport;
        public bool CrossServer;
        /// <summary>
        /// The default of 1 applies only to props that are never loaded from a row. LoadFromReader
        /// overwrites it from column 6, and EquipmentObject also sets it to 1.
        /// </summary>
        public int Stack = 1;
        public int SellPrice;
        /// <summary>
        /// The list is created up front so the Clear call in LoadFromReader always has a list to
        /// work on.
        /// </summary>
        public List<PropMenuCode> ActionCodes = new List<PropMenuCode>();
        public List<PropFromItem> FromItems = new List<PropFromItem>();
        public TradeCategoryObject TradeInfo;
        public bool SupportMultiUse;

        public virtual void LoadFromReader(IExcelDataReader reader,Action<string> log)
        {
            this.Id = System.Convert.ToInt16(reader.GetValue(0).ToString());
            this.Name = reader.GetValue(1).ToString();
            this.Desc = reader.GetValue(2).ToString();
            // Column 3 is not read, so reading jumps from column 2 to column 4.
            this.FunctionTypeName = reader.GetValue(4).ToString();
            this.Icon = reader.GetValue(5).ToString();
            this.Stack = System.Convert.ToInt32(reader.GetValue(6).ToString());

            // Only "战斗" or "同时" sets SupportBattle. The boolean flags in this method are only ever
            // set to true, so any other cell value leaves them false.
            if (reader.GetValue(7).ToString() == "战斗" || reader.GetValue(7).ToString() == "同时")
            {
                this.SupportBattle = true;
            }

            if (reader.GetValue(8).ToString() == "是")
            {
                this.Enable = true;
            }

            // Enum.Parse throws when the quality cell is not a QualityTypeCode member name.
            this.Quality = (QualityTypeCode)Enum.Parse(typeof(QualityTypeCode), reader.GetString(9));

            string str1 = reader.GetString(10);
            if (str1 == "是")
            {
                this.TradeSupport = true;
            }

            this.Category1 = reader.GetString(11);
            this.Category2 = reader.GetString(12);
            this.Category3 = reader.GetString(13);

            // An empty source cell gives an empty list rather than null.
            if (string.IsNullOrEmpty(reader.GetString(14)))
            {
                this.FromItems = new List<PropFromItem>();
            }
            else
            {
                this.FromItems = ParseFromItem(reader.GetString(14),log);
            }


            // The list is cleared first so a reused instance does not keep codes from an earlier
            // row. Unknown codes are logged and skipped.
            this.ActionCodes.Clear();
            if (!string.IsNullOrEmpty(reader.GetString(15)))
            {
                var codes = reader.GetString(15).Split('|');
                foreach (var p in codes)
                {
                    PropMenuCode code;
                    if (Enum.TryParse(p, out code))
                    {
                        this.ActionCodes.Add(code);
                    }
                    else
                    {
                        if (log != null) log("未定义的EnumAction:" + p);
                    }
                }
            }

            if (reader.GetString(16) == "是")
            {
                this.MarketSupport = true;
            }
            if (reader.GetString(17) == "是")
            {
                this.CrossServer = true;
            }
            // A positive sell price appends 出售 after the parsed codes. For example, "A|B" with
            // price 10 gives [A, B, 出售]. If the cell already lists 出售, it appears twice.
            this.SellPrice = System.Convert.ToInt32(reader.GetValue(18).ToString());
            if (this.SellPrice > 0)
            {
                ActionCodes.Add(PropMenuCode.出售);
            }

            if(reader.GetValue(19).ToString() == "是")
            {
                this.SupportMultiUse = true;
            }

            

        }

        public bool Insert()
        {
            var find = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (find != null)
            {
                var index = MetaTable<PropObject>.ItemList.IndexOf(find);
                MetaTable<PropObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<PropObject>.Insert(this);
            return true;
        }

        /// <summary>
        /// Each '|' piece has the form "type:name", and the type picks a branch. The activity and
        /// NPC branches need the name both to exist in their table and to be a PropFromCode member
        /// name. The fixed branches ignore anything after ':'. An activity or NPC piece without ':'
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static List<PropFromItem> ParseFromItem(string str,Action<string> log)
        {
            List<PropFromItem> fromItems = new List<PropFromItem>();
            var splits = str.Split('|');
            foreach (var item in splits)
            {
                var fromItemSplit = item.Split(':');
                var TypeName = fromItemSplit[0];
                if (TypeName == "活动")
                {
                    var activityName = fromItemSplit[1];
                    var activity = MetaTable<ActivityObject>.ItemList.FirstOrDefault(p => p.Name == activityName);
                    if (activity == null)
                    {
                        if (log != null) log("来源的活动未找到 " + activityName);
                    }
                    else
                    {
                        PropFromCode fromCode;
                        // The activity name itself is parsed as the source code, so it must be
                        // spelled exactly as a PropFromCode member.
                        if (!Enum.TryParse<PropFromCode>(activityName, out fromCode))
                        {
                            if (log != null) log("物品活动来源ID未找到 " + activityName);
                        }
                        else
                        {
                            var fromItem = new PropFromItem()
                            {
                                FromCode = fromCode,
                                Icon = activity.Icon
                            };
                            fromItems.Add(fromItem);
                        }
                    }

                }
                else if (TypeName == "NPC")
                {
                    var npcName = fromItemSplit[1];
                    var npc = MetaTable<NpcObject>.ItemList.FirstOrDefault(p => p.Name == npcName);
                    if (npc == null)
                    {
                        if (log != null) log("来源的NPC未找到 " + npcName);
                    }
                    else
                    {
                        PropFromCode fromCode;
                        if (!Enum.TryParse<PropFromCode>(npcName, out fromCode))
                        {
                            if (log != null) log("物品NPC来源ID未找到 " + npcName);
                        }else {
                            var fromItem = new PropFromItem()
                            {
                                FromCode = fromCode,
                                Icon = npc.Model.IconPrefab
                            };
                            fromItems.Add(fromItem);
                        }
                    }
                }
                else if(TypeName == "商城购买")
                {
                    var fromItem = new PropFromItem()
                    {
                        FromCode = PropFromCode.商城购买,
                        Icon = "元宝"
                    };
                    fromItems.Add(fromItem);
                }
                else if (TypeName == "招募")
                {
                    var fromItem = new PropFromItem()
                    {
                        FromCode = PropFromCode.招募,
                        Icon = "招募令"
                    };
                    fromItems.Add(fromItem);
                }
                else if (TypeName == "抽奖")
                {
                    var fromItem = new PropFromItem()
                    {
                        FromCode = PropFromCode.抽奖,
                        Icon = "抽奖券"
                    };
                    fromItems.Add(fromItem);
                }
                else if (TypeName == "藏宝图")
                {
                    var fromItem = new PropFromItem()
                    {
                        FromCode = PropFromCode.藏宝图,
                        Icon = "藏宝图"
                    };
                    fromItems.Add(fromItem);
                }
                else
                {
                    // An unknown type goes to the console rather than to log, and that piece is
                    // dropped.
                    Console.WriteLine("未定义的物品来源类型:" + TypeName);
                }
            }
            return fromItems;
        }

        /// <summary>
        /// For props whose function type is 神兵 or 仙器, the name of the first SBObject or XQObject
        /// whose PropTypeId equals this Id is used. If no such entry exists, Name is returned.
        /// </summary>
        public string DisplayName {
            get {
                var name = this.Name;
                if (FunctionTypeName == "神兵")
                {
                    var shenbingObj = MetaTable<SBObject>.ItemList.FirstOrDefault(p => p.PropTypeId == this.Id);
                    if (shenbingObj != null)
                    {
                        name = shenbingObj.Name;
                    }
                }else if(FunctionTypeName == "仙器")
                {
                    var xqObj = MetaTable<XQObject>.ItemList.FirstOrDefault(p => p.PropTypeId == this.Id);
                    if (xqObj != null)
                    {
                        name = xqObj.Name;
                    }
                }
                return name;
            }
        }

        /// <summary>
        /// Maps Quality to a hex color string. Any quality not listed falls back to white.
        /// </summary>
        public string Color()
        {
            string c = "#ffffff";
            switch (this.Quality)
            {
                case QualityTypeCode.白色:
                    c = "#ffffff";
                    break;
                case QualityTypeCode.蓝色:
                    c = "#88e7e7";
                    break;
                case QualityTypeCode.红色:
                    c = "#88e7e7";
                    break;
                case QualityTypeCode.金色:
                    c = "#cccc00";
                    break;

                default:
                    c = "#ffffff";
                    break;
            }
            return c;
        }

        /// <summary>
        /// Wraps the text in a color tag. For example, a 金色 prop with "Sword" gives
        /// "&lt;color=#cccc00&gt;Sword&lt;/color&gt;".
        /// </summary>
        public string ColorName(string str)
        {
            return "<color=" + Color() + ">" + str + "</color>";
        }
    }
}
