/*
 * Loads game configuration workbooks into in-memory tables and parses the compact text formats
 * found in their cells. LoadStream looks up the row class registered in ExcelTypes for a workbook
 * name and opens the stream with the shared reader configuration. For each data row it creates an
 * instance, lets the instance fill itself through LoadFromReader, and stores it through the
 * instance's own Insert into MetaTable<T>.ItemList. The ReadStream extensions and Parse helpers
 * are what those row classes call while filling their fields. Several helpers resolve names
 * against tables that were loaded earlier, so the order in which workbooks are loaded matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using ExcelDataReader;


namespace Hope.Common.Meta
{
    public static class MetaFactory
    {
        /// <summary>
        /// Shared reader settings passed to the ExcelReaderFactory.CreateReader call in LoadStream;
        /// the password lets protected workbooks open.
        /// </summary>
        public static ExcelReaderConfiguration config = new ExcelReaderConfiguration
        {
            Password = "123456",
        };

        public const string ServerAssemblyName = "Photon.MmoDemo.Server";
        private const string IconBaseDirectory = "图标/";
        /// <summary>
        /// Fallback icon path, built on the icon base directory so both move together if the
        /// directory changes.
        /// </summary>
        public const string DefaultIcon = IconBaseDirectory + "Common/Missing.png";

        /// <summary>
        /// Maps a workbook name, as passed to LoadStream, to the row class that parses it; a name
        /// missing here is logged and that workbook is skipped. Both help-document keys map to
        /// HelpItemObject, so rows from either workbook land in the same table.
        /// </summary>
        public static readonly Dictionary<string, Type> ExcelTypes = new Dictionary<string, Type>
        {
            {"27武将技能",typeof(SpellObject)},
            {"10经验值", typeof(ExpMatrixObject)},
            {"11剧情任务",typeof(StoryObject)},
            {"12模型",typeof(ModelObject)},
            {"13战斗单位",typeof(PveAiObject)},
            {"14战斗组合",typeof(BattleUnitSetObject)},
            {"30武将",typeof(AnimalObject)},
            {"28装备",typeof(EquipmentObject)},
            {"35增益属性",typeof(GainObject)},
            { "1角色",typeof(CharacterObject)},
            {"20任务奖励",typeof(ActivityAwardObject)},
            {"22武将技能书",typeof(AnimalSpellObject)},
            {"23商店物品",typeof(ShopItemObject)},
            {"38炼化属性",typeof(RefineAttributeObject)},
            {"39帮助文档",typeof(HelpItemObject)},
            {"3传送点",typeof(TeleporterObject)},
            {"29道具",typeof(PropObject)},
            {"6地图",typeof(MapObject)},
            {"7地图单位",typeof(NpcObject)},
            {"8活动",typeof(ActivityObject)},
            {"9战斗指令",typeof(BattleInstructionObject)},
            {"40幻象数据",typeof(MirrorObject)},
            {"41抽奖转盘",typeof(LotteryObject)},
            {"42抽奖兑换",typeof(LotteryExchangeObject)},
            {"31每日签到",typeof(DailyCheckinObject)},
            {"25帮助文档",typeof(HelpItemObject)},
            {"44题库",typeof(QuestionObject) },
            {"45神兵",typeof(SBObject) },
            {"46仙器",typeof(XQObject) },
            {"47城池",typeof(CityObject) },
            {"48黄巾贼",typeof(HuangJinZeiObject) },
            {"49官职",typeof(OfficialPositionObject) },
            {"50VIP",typeof(VIPObject) },
            {"53建筑物",typeof(SLGBuildingObject) },
            {"56木桩",typeof(MuzhuangObject) },
            {"57累积充值奖励",typeof(TotalPayObject) },
            { "59月卡",typeof(MonthCardObject) },
            { "60成就",typeof(AchievementObject) },
            { "61概率系统参数列表",typeof(ProbabilityObject) },
            { "62成长基金",typeof(FundObject)},
            {"63抽奖累积奖励",typeof(TotalLotteryObject) },
            {"64新手指引",typeof(GuideItemObject)},
            {"65交易配置",typeof(TradeCategoryObject)},
            {"66广告特权",typeof(AdVipObject)},
            {"67仙魂",typeof(SuperAnimalObject)},
        };



        /// <summary>
        /// A null cell reads as 0; any other value goes through Convert.ToInt32, which throws on
        /// text that is not a number or is out of range.
        /// </summary>
        public static int ReadStreamInt(this IExcelDataReader reader, int index)
        {
            var obj = reader.GetValue(index);
            return obj == null ? 0 : Convert.ToInt32(obj);
        }
        /// <summary>
        /// Expects text of the form x#y, so 1.5#2 gives Vector(1.5, 2). There is no null default:
        /// an empty cell or a value without # throws.
        /// </summary>
        public static Vector ReadStreamVector(this IExcelDataReader reader, int index)
        {
            var obj = reader.GetValue(index);
            var arr=reader.GetValue(index).ToString().Split('#');
            return new Vector(Convert.ToSingle(arr[0]), Convert.ToSingle(arr[1]));
        }
        /// <summary>
        /// Same null-to-zero rule as ReadStreamInt; values outside -32768 to 32767 throw
        /// OverflowException.
        /// </summary>
        public static short ReadStreamShort(this IExcelDataReader reader, int index)
        {
            var obj = reader.GetValue(index);
            return obj == null ? (short)0 : Convert.ToInt16(obj);
        }
        public static float ReadStreamFloat(this IExcelDataReader reader, int index)
        {
            var obj = reader.GetValue(index);
            return obj == null ? 0f : Convert.ToSingle(obj);
        }
        /// <summary>
        /// Same null-to-zero rule; values outside 0 to 255 throw OverflowException.
        /// </summary>
        public static byte ReadStreamByte(this IExcelDataReader reader, int index)
        {
            var obj = reader.GetValue(index);
            return obj == null ? (byte)0 : Convert.ToByte(obj);
        }
        public static void LoadStream(string excelName, Stream stream, Action<string> log)
        {
            Type T;
            if (!ExcelTypes.TryGetValue(excelName, out T))
            {
                // An unregistered name is reported and the stream is left untouched.
                log?.Invoke("未定义的meta类型:" + excelName);
                return;
            }
            // Counts rows whose Insert returned true across all sheets. It is logged even after a
            // parse failure, so the final message shows how far loading got.
            int length = 0;
            try
            {
                using (var reader = ExcelReaderFactory.CreateReader(stream, MetaFactory.config))
                {
                    // Walks every sheet in the workbook; NextResult moves on to the next one.
                    do
                    {
                        // The row counter restarts for each sheet, so the first row of every sheet
                        // is treated as a header and skipped. A sheet with 5 rows yields 4 items.
                        int index = 0;
                        while (reader.Read())
                        {
                            index++;
                            if (index == 1)
                            {
                                continue;
                            }
                            // A fresh instance is needed for each row because the row classes'
                            // Insert stores the object itself rather than a copy of its values.
                            var newFunc = TypeCreatorExpressionTree<IExcelRow>.GetNewFunction(T);
                            var item = newFunc();

                            // An exception that the row class does not handle itself ends the
                            // whole workbook, including any sheets not yet read.
                            item.LoadFromReader(reader, log);
                            if (item.Insert())
                            {
                                length++;
                            }
                        }
                    } while (reader.NextResult());
                }

                stream.Dispose();
            }
            catch (Exception e)
            {
                // Only the workbook name is reported; the exception detail is not.
                log?.Invoke("********************解析excel出错了:" + excelName);
            }
            log?.Invoke("共加载了" + length + "个(" + excelName + ")");
        }

        /// <summary>
        /// 解析道具列表 举例:魂魄:1:100:10|物品2:1:100:10
        /// </summary>
        public static List<RandomPropItem> ParseRandomPropItem(string str, Action<string> log)
        {
            var list = new List<RandomPropItem>();
            if (String.IsNullOrEmpty(str))
            {
                return list;
            }
            // Each |-separated entry needs name:min:max:weight; 魂魄:1:100:10 gives a range of 1 to
            // 100 with weight 10. There is no try here, so fewer fields or non-numeric values
            // throw to the caller.
            var arr = str.Split('|');
            for (int i = 0; i < arr.Length; i++)
            {
                var arrItem = arr[i].Split(':');
                var item = arrItem[0];
                var min = arrItem[1];
                var max = arrItem[2];
                var weight=arrItem[3];
                // Matches by display name against the loaded PropObject table, so the item
                // workbook must be loaded first; if names repeat, the first match wins.
                var prop = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name == item);
                if (prop == null)
                {
                    // An unknown item is logged and skipped, and the remaining entries still
                    // parse.
                    log?.Invoke("道具不存在:" + item);
                    continue;
                }
                var item2 = new RandomPropItem(prop, Convert.ToInt32(min), Convert.ToInt32(max),Convert.ToInt32(weight));
                list.Add(item2);
            }
            return list;
        }
        /// <summary>
        /// 解析货币列表 举例:铜钱:1:100|元宝:1:100
        /// </summary>
        public static List<RandomCurrencyItem> ParseRandomCurrencyItem(string str)
        {
            var list = new List<RandomCurrencyItem>();
            if (String.IsNullOrEmpty(str))
            {
                return list;
            }
            // Entries are name:min:max. The name must parse as a CurrencyTypeCode member,
            // case-sensitively, and unrecognised names are dropped without any log.
            var arr = str.Split('|');
            for (int i = 0; i < arr.Length; i++)
            {
                var arrItem = arr[i].Split(':');
                var item = arrItem[0];
                var min = arrItem[1];
                var max = arrItem[2];
                CurrencyTypeCode type;
                if (!Enum.TryParse(item, out type))
                {
                    continue;
                }
                var item2 = new RandomCurrencyItem
                {
                    CurrencyType = type,
                    Min = Convert.ToInt32(min),
                    Max = Convert.ToInt32(max),
                };
                list.Add(item2);
            }
            return list;
        }

        /// <summary>
        /// Null or empty text reads as 0; anything else must be a valid integer, or Convert throws.
        /// </summary>
        public static int ParseInt(string str)
        {
            return string.IsNullOrEmpty(str) ? 0 : Convert.ToInt32(str);
        }
        /// <summary>
        /// Same empty-means-zero rule for floating-point cells.
        /// </summary>
        public static float ParseFloat(string str)
        {
            return string.IsNullOrEmpty(str) ? 0 : Convert.ToSingle(str);
        }

        /// <summary>
        /// "最大生命:1|最大士气:2|力量:3"
        /// </summary>
        public static List<IntItem> ParseGain(string str, Action<string> log)
        {
            var list = new List<IntItem>();
            try
            {


                // Text with no colon at all is treated as "no gains" rather than as an error.
                if (string.IsNullOrEmpty(str) || !str.Contains(":"))
                {
                    return list;
                }
                var arr = str.Split('|');
                // The try wraps the whole loop, so any exception, such as a missing value after a
                // colon, stops parsing and keeps the entries already added.
                foreach (var s in arr)
                {
                    var arr2 = s.Split(':');
                    var value = Convert.ToInt32(arr2[1]);
                    var obj = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Name == arr2[0]);
                    if (obj == null)
                    {
                        log("错误的属性: " + arr2[0]);
                        continue;
                    }
                    // Stores the gain's table Id rather than its name; 力量:3 becomes that
                    // GainObject's Id with V = 3.
                    list.Add(new IntItem { Id = obj.Id, V = value });
                }
            }
            catch (Exception e)
            {
                log?.Invoke("解析增益出错:" + str + ",message=" + e.Message);
            }
            return list;
        }


        /// <summary>
        /// "横扫1:10|连击1:20"
        /// </summary>
        public static Dictionary<BattleInstructionObject, byte> ParseSkill(string str, Action<string> log)
        {
            var dict = new Dictionary<BattleInstructionObject, byte>();
            try
            {
                if (string.IsNullOrEmpty(str))
                {
                    return dict;
                }
                // Entries are skillName:value. Skill names not found in the
                // BattleInstructionObject table, which is matched on SkillName, are skipped
                // silently.
                var arr = str.Split('|');
                foreach (var o in arr)
                {
                    var arr2 = o.Split(':');
                    // The value must fit a byte, from 0 to 255.
                    var value = Convert.ToByte(arr2[1]);
                    var obj = MetaTable<BattleInstructionObject>.ItemList.FirstOrDefault(p => p.SkillName == arr2[0]);
                    if (obj == null)
                    {
                        continue;
                    }
                    // Dictionary.Add throws on a repeated skill. That ends parsing through the
                    // catch and returns the skills read so far.
                    dict.Add(obj, value);
                }
            }
            catch (Exception e)
            {
                log?.Invoke("解析技能出错:" + str + ",message=" + e.Message);
            }
            return dict;
        }


        public static EquipmentObject GetNextLevelEquipment(EquipmentObject meta)
        {
            var name = "";
            return null;
        }


    }
}
