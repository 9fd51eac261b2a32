/*
 * Static helpers for the protocol layer: they parse prop strings against the PropObject meta
 * table, map equipment parts and levels to gemstone values through fixed tables, name trade
 * categories and spell books from meta and spell lists, do week and day arithmetic on the local
 * clock, strip HTML and extract text between markers, and send JSON over HTTP. The class has no
 * fields, so each method works only from its arguments, the MetaTable item lists and the current
 * time. MidStrEx_New runs its input through RemoveHTMLTags before matching. The HTTP helpers
 * report success as a bool and put either the response body or an error string into the out
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Newtonsoft.Json;

namespace Hope.Common.Protocol
{
    public static class CommonTools
    {
        /// <summary>
        /// Parses a string of the form "name:amount|name:amount" into (meta Id, amount) pairs,
        /// keeping input order and duplicates; for example "A:3|B:1" gives [(Id of A, 3), (Id of B,
        /// 1)]. A null or empty string gives an empty list, not an exception.
        /// </summary>
        public static List<IntIntItem> ParsePropList(string propStr)
        {
            List<IntIntItem> propList = new List<IntIntItem>();
            if (string.IsNullOrEmpty(propStr))
            {
                return propList;
            }
            string[] itemStrs = propStr.Split('|');
            foreach (string itemStr in itemStrs)
            {
                // An item with no ':' throws IndexOutOfRangeException at strs[1], and a
                // non-numeric amount makes Convert.ToInt32 throw FormatException; neither is
                // caught, so one bad item fails the whole string.
                string[] strs = itemStr.Split(':');
                string propName = strs[0];
                int amount = Convert.ToInt32(strs[1]);
                // Matching is an exact, case-sensitive comparison with PropObject.Name, and the
                // first matching meta row wins.
                PropObject propMeta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name == propName);
                if (propMeta == null)
                {
                    throw new Exception("没有找到道具meta" + propName);
                }
                // Zero is rejected along with negatives, so every returned entry has V of at least
                // 1.
                if (amount <= 0)
                {
                    throw new Exception("道具数量不能小于0");
                }
                IntIntItem item = new IntIntItem {Id = propMeta.Id, V = amount};
                propList.Add(item);
            }
            return propList;
        }


        /// <summary>
        /// Each of the five listed parts has its own gemstone type; any other part falls to the
        /// default and gets 红宝石, the same result as 项链.
        /// </summary>
        public static GemstoneTypeCode GetGemstoneByPart(EquipmentPartTypeCode partTypeCode)
        {
            switch (partTypeCode)
            {
                case EquipmentPartTypeCode.武器:
                    return GemstoneTypeCode.绿宝石;
                case EquipmentPartTypeCode.项链:
                    return GemstoneTypeCode.红宝石;
                case EquipmentPartTypeCode.衣服:
                    return GemstoneTypeCode.黄宝石;
                case EquipmentPartTypeCode.护腿:
                    return GemstoneTypeCode.蓝宝石;
                case EquipmentPartTypeCode.靴子:
                    return GemstoneTypeCode.黑宝石;
                default:
                    return GemstoneTypeCode.红宝石;
            }
        }

        /// <summary>
        /// 根据宝石孔等级得到闲置宝石孔数量
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static int GetGemstoneAmountByLevel(int level)
        {
            // The table doubles at each level from 0 to 9, so the result is 2 to the power of
            // level (level 3 gives 8, level 9 gives 512); any other level, including negatives,
            // returns 0.
            int amount = 0;
            #region 根据玩家宝石孔等级计算能附灵宝石
            if (level == 0)
            {
                amount = 1;
            }
            if (level == 1)
            {
                amount = 2;
            }
            if (level == 2)
            {
                amount = 4;
            }
            if (level == 3)
            {
                amount = 8;
            }
            if (level == 4)
            {
                amount = 16;
            }
            if (level == 5)
            {
                amount = 32;
            }
            if (level == 6)
            {
                amount = 64;
            }
            if (level == 7)
            {
                amount = 128;
            }
            if (level == 8)
            {
                amount = 256;
            }
            if (level == 9)
            {
                amount = 512;
            }
            #endregion
            return amount;
        }

        /// <summary>
        /// 根据宝石槽等级获得开孔需要的银两
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static long GetGemstoneSliverByLevel(int level)
        {
            // Levels 0 to 4 cost (level + 1) million, so level 2 costs 3,000,000; levels 5 to 9
            // cost (level - 4) times ten million, so level 7 costs 30,000,000; any other level
            // returns 0.
            long sliver = 0;
            if (level == 0)
            {
                sliver = 1000000;
            }
            if (level == 1)
            {
                sliver = 2000000;
            }
            if (level == 2)
            {
                sliver = 3000000;
            }
            if (level == 3)
            {
                sliver = 4000000;
            }
            if (level == 4)
            {
                sliver = 5000000;
            }
            if (level == 5)
            {
                sliver = 10000000;
            }
            if (level == 6)
            {
                sliver = 20000000;
            }
            if (level == 7)
            {
                sliver = 30000000;
            }
            if (level == 8)
            {
                sliver = 40000000;
            }
            if (level == 9)
            {
                sliver = 50000000;
            }
            return sliver;
        }

        /// <summary>
        /// The part picks the gain type and the level picks a value from that part's table for
        /// levels 1 to 10. 武器 and 衣服 share one table, 项链 and 护腿 use values twice as large, and 靴子
        /// uses one fifth; for example, 护腿 at level 6 gives Mdef 1400.
        /// </summary>
        public static IntItem GetGemstoneGain(EquipmentPartTypeCode part, int level)
        {
            // A part not handled below returns this default IntItem unchanged. A handled part at
            // level 0 or above 10 still gets its gain Id, but with V set to 0.
            IntItem gain = new IntItem();
            if (part == EquipmentPartTypeCode.武器)
            {
                gain.Id = (int) GainTypeCode.Atk;
                int amount = 0;
                if (level == 1)
                {
                    amount = 100;
                }
                else if (level == 2)
                {
                    amount = 200;
                }
                else if (level == 3)
                {
                    amount = 300;
                }
                else if (level == 4)
                {
                    amount = 400;
                }
                else if (level == 5)
                {
                    amount = 500;
                }
                else if (level == 6)
                {
                    amount = 700;
                }
                else if (level == 7)
                {
                    amount = 900;
                }
                else if (level == 8)
                {
                    amount = 1100;
                }
                else if (level == 9)
                {
                    amount = 1400;
                }
                else if (level == 10)
                {
                    amount = 2000;
                }
                gain.V = amount;
            }
            else if (part == EquipmentPartTypeCode.项链)
            {
                gain.Id = (int) GainTypeCode.Hp;
                int amount = 0;
                if (level == 1)
                {
                    amount = 200;
                }
                else if (level == 2)
                {
                    amount = 400;
                }
                else if (level == 3)
                {
                    amount = 600;
                }
                else if (level == 4)
                {
                    amount = 800;
                }
                else if (level == 5)
                {
                    amount = 1000;
                }
                else if (level == 6)
                {
                    amount = 1400;
                }
                else if (level == 7)
                {
                    amount = 1800;
                }
                else if (level == 8)
                {
                    amount = 2200;
                }
                else if (level == 9)
                {
                    amount = 2800;
                }
                else if (level == 10)
                {
                    amount = 4000;
                }
                gain.V = amount;
            }
            else if (part == EquipmentPartTypeCode.靴子)
            {
                gain.Id = (int) GainTypeCode.Def;
                int amount = 0;
                if (level == 1)
                {
                    amount = 20;
                }
                else if (level == 2)
                {
                    amount = 40;
                }
                else if (level == 3)
                {
                    amount = 60;
                }
                else if (level == 4)
                {
                    amount = 80;
                }
                else if (level == 5)
                {
                    amount = 100;
                }
                else if (level == 6)
                {
                    amount = 140;
                }
                else if (level == 7)
                {
                    amount = 180;
                }
                else if (level == 8)
                {
                    amount = 220;
                }
                else if (level == 9)
                {
                    amount = 280;
                }
                else if (level == 10)
                {
                    amount = 400;
                }
                gain.V = amount;
            }
            else if (part == EquipmentPartTypeCode.衣服)
            {
                gain.Id = (int) GainTypeCode.Alldef;
                int amount = 0;
                if (level == 1)
                {
                    amount = 100;
                }
                else if (level == 2)
                {
                    amount = 200;
                }
                else if (level == 3)
                {
                    amount = 300;
                }
                else if (level == 4)
                {
                    amount = 400;
                }
                else if (level == 5)
                {
                    amount = 500;
                }
                else if (level == 6)
                {
                    amount = 700;
                }
                else if (level == 7)
                {
                    amount = 900;
                }
                else if (level == 8)
                {
                    amount = 1100;
                }
                else if (level == 9)
                {
                    amount = 1400;
                }
                else if (level == 10)
                {
                    amount = 2000;
                }
                gain.V = amount;
            }
            else if (part == EquipmentPartTypeCode.护腿)
            {
                gain.Id = (int) GainTypeCode.Mdef;
                int amount = 0;
                if (level == 1)
                {
                    amount = 200;
                }
                else if (level == 2)
                {
                    amount = 400;
                }
                else if (level == 3)
                {
                    amount = 600;
                }
                else if (level == 4)
                {
                    amount = 800;
                }
                else if (level == 5)
                {
                    amount = 1000;
                }
                else if (level == 6)
                {
                    amount = 1400;
                }
                else if (level == 7)
                {
                    amount = 1800;
                }
                else if (level == 8)
                {
                    amount = 2200;
                }
                else if (level == 9)
                {
                    amount = 2800;
                }
                else if (level == 10)
                {
                    amount = 4000;
                }
                gain.V = amount;
            }
            return gain;
        }

        public static GemstoneTypeCode GetRandomGemston()
        {
            // A new Random is built on each call and seeded from a fresh GUID's hash, so two calls
            // close together do not share a time-based seed.
            Random r = new Random(Guid.NewGuid().GetHashCode());
            // Next(0, 5) yields 0 to 4 inclusive, so the result depends on which GemstoneTypeCode
            // members carry those numeric values.
            return (GemstoneTypeCode) r.Next(0, 5);
        }


        public static bool IsOdd(int num)
        {
            // This tests the lowest bit, which also holds for negative numbers in two's
            // complement: -3 gives true and -4 gives false.
            return (num & 1) == 1;
        }

        public static bool IsDivisble(int x, int n)
        {
            // Zero returns false even though 0 % n is 0 for any nonzero n; for other x, an n of 0
            // makes the modulo throw DivideByZeroException.
            if (x == 0)
                return false;
            return x % n == 0;
        }

        public static int GetWeekOfYear()
        {
            GregorianCalendar gc = new GregorianCalendar();
            DateTime dt = DateTime.Now;
            // This uses the local time. Under CalendarWeekRule.FirstDay, week 1 is the week
            // containing January 1, even when it is partial, and weeks run Monday to Sunday.
            int weekOfYear = gc.GetWeekOfYear(dt, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
            return weekOfYear;
        }

        public static int 获取绝对天数差(DateTime t1, DateTime t2)
        {
            GregorianCalendar gc = new GregorianCalendar();
            // Only the day-of-year numbers are subtracted, with no absolute value, so the sign
            // follows argument order: t1 on January 5 and t2 on January 2 give 3, and swapping
            // them gives -3.
            int days = gc.GetDayOfYear(t1) - gc.GetDayOfYear(t2);
            return days;
        }
        public static DateTime WeekStartTime
        {
            get
            {
                DateTime todayTime = DateTime.Now;
                // DayOfWeek numbers Sunday as 0 and Monday as 1, so index is 0 on Sunday and -n on
                // other days. On a Wednesday (3), AddDays(-3 + 1) steps back two days to Monday.
                int index = -1 * (int) todayTime.Date.DayOfWeek;
                DateTime mondayTime = todayTime.AddDays(index + 1);
                // On a Sunday the step of +1 lands on the next Monday, so seven days are taken off
                // to reach the Monday that started the current week.
                if (index == 0)
                {
                    mondayTime = mondayTime.AddDays(-7);
                }
                return mondayTime.Date;
            }
        }

        public static DateTime WeekEndTime
        {
            // The end is midnight of the following Monday, an exclusive bound seven days after
            // WeekStartTime; each getter reads the clock again, so the two can disagree across a
            // week boundary.
            get { return WeekStartTime.AddDays(7); }
        }

        /// <summary>
        /// Props with FunctionTypeName 神兵 or 仙器 go through their own meta table, which supplies the
        /// Part and Level used to match a category row of the same name. Any other prop matches a
        /// row whose SubCategoryName equals the prop's Name. When no row is found, null is
        /// returned.
        /// </summary>
        public static TradeCategoryObject GetTradeCategoryObject(PropObject propMeta)
        {
            if (propMeta.FunctionTypeName == "神兵")
            {
                SBObject sbMeta = MetaTable<SBObject>.ItemList.FirstOrDefault(p => p.PropTypeId == propMeta.Id);
                if (sbMeta == null)
                {
                    return null;
                }
                TradeCategoryObject objMeta =
                    MetaTable<TradeCategoryObject>.ItemList.FirstOrDefault(
                        p => p.CategoryName == "神兵" && p.Part == sbMeta.Part && p.Level == sbMeta.Level);
                return objMeta;
            }
            if (propMeta.FunctionTypeName == "仙器")
            {
                XQObject xqMeta = MetaTable<XQObject>.ItemList.FirstOrDefault(p => p.PropTypeId == propMeta.Id);
                if (xqMeta == null)
                {
                    return null;
                }
                TradeCategoryObject objMeta =
                    MetaTable<TradeCategoryObject>.ItemList.FirstOrDefault(
                        p => p.CategoryName == "仙器" && p.Part == xqMeta.Part && p.Level == xqMeta.Level);
                return objMeta;
            }
            else
            {
                TradeCategoryObject objMeta =
                    MetaTable<TradeCategoryObject>.ItemList.FirstOrDefault(
                        p => p.SubCategoryName == propMeta.Name);
                return objMeta;
            }
        }

        public static string GetAnimalSpellBookName(List<ByteItem> spellList)
        {
            string bookName = "武将技能书";
            List<int> spellIds = new List<int>();
            foreach (ByteItem spell in spellList)
            {
                // Entries with V below 1 are not counted, so spellList may have more than five
                // entries and still qualify if exactly five have V of 1 or more.
                if (spell.V < 1)
                {
                    continue;
                }
                spellIds.Add((int) spell.Id);
            }
            // Any count other than five keeps the default name 武将技能书.
            if (spellIds.Count == 5)
            {
                List<int> countList = new List<int>();
                foreach (IGrouping<int, int> grouping in spellIds.GroupBy(p => p))
                {
                    countList.Add(grouping.Count());
                }
                // Group sizes sorted in descending order describe the spell mix: ids [1,1,1,2,2]
                // give [3,2], which becomes 3+2技能书, and ids [1,1,2,2,3] give [2,2,1]. Five
                // distinct ids give [1,1,1,1,1], which matches no branch and keeps the default.
                var resultArray = countList.OrderByDescending(p => p).ToArray();
                if (resultArray.Length == 1)
                {
                    bookName = "5技能书";
                }
                else if (resultArray.Length >= 2)
                {
                    if (resultArray[0] == 3 && resultArray[1] == 2)
                    {
                        bookName = "3+2技能书";
                    }
                    else if (resultArray[0] == 3 && resultArray[1] == 1)
                    {
                        bookName = "3+1+1技能书";
                    }
                    else if (resultArray[0] == 4 && resultArray[1] == 1)
                    {
                        bookName = "4+1技能书";
                    }
                    // This check is a separate if, not part of the else-if chain, and only the
                    // [2,2,1] pattern reaches it.
                    if (resultArray[0] == 2 && resultArray[1] == 2)
                    {
                        bookName = "2+2技能书";
                    }
                }
            }
            return bookName;
        }

        public static string GetPlayerSpellBookName(List<ByteItem> spellList)
        {
            string bookName = "";
            // A list of exactly four entries returns before V is checked, so entries with V below
            // 1 still count here.
            if (spellList.Count == 4)
            {
                return "1转技能书";
            }
            List<int> spellIds = new List<int>();
            foreach (ByteItem spell in spellList)
            {
                if (spell.V < 1)
                {
                    continue;
                }
                spellIds.Add((int) spell.Id);
            }
            // Any count other than five, and any pattern that matches no branch (for example five
            // distinct ids), returns the empty string.
            if (spellIds.Count == 5)
            {
                List<int> countList = new List<int>();
                foreach (IGrouping<int, int> grouping in spellIds.GroupBy(p => p))
                {
                    countList.Add(grouping.Count());
                }
                var resultArray = countList.OrderByDescending(p => p).ToArray();
                if (resultArray.Length == 1)
                {
                    bookName = "2转5技能书";
                }
                else if (resultArray.Length >= 2)
                {
                    if (resultArray[0] == 3 && resultArray[1] == 2)
                    {
                        bookName = "2转3技能书";
                    }
                    else if (resultArray[0] == 3 && resultArray[1] == 1)
                    {
                        bookName = "2转3技能书";
                    }
                    else if (resultArray[0] == 4 && resultArray[1] == 1)
                    {
                        bookName = "2转4技能书";
                    }
                    // Because this is a separate if that only checks the largest group, both
                    // [2,2,1] and [2,1,1,1] end up as 2转2技能书.
                    if (resultArray[0] == 2)
                    {
                        bookName = "2转2技能书";
                    }
                }
            }
            return bookName;
        }

        /// <param name="sourse">总地址</param>
        /// <param name="startstr">左边界</param>
        /// <param name="endstr">右边界</param>
        /// <param name="fullStr">包括左边界和右边界</param>
        /// <param name="linkStr">不包括左边界和右边界</param>
        public static void MidStrEx_New(string sourse, string startstr, string endstr, out string fullStr, out string linkStr)
        {
            // A null source makes RemoveHTMLTags throw; because spaces are removed afterwards,
            // startstr and endstr must not contain spaces.
            sourse = RemoveHTMLTags(sourse);

            sourse = sourse.Replace(" ", "");   //将空格删除


            // startstr and endstr are placed into the pattern as regex text. linkStr is the
            // shortest text after the first startstr and before the next endstr, without either
            // marker; with Singleline the match can span newlines. For example, "xSTARTmidENDy"
            // with STARTand END gives "mid".
            Regex rg = new Regex("(?<=(" + startstr + "))[.\\s\\S]*?(?=(" + endstr + "))", RegexOptions.Multiline | RegexOptions.Singleline);
            linkStr = rg.Match(sourse).Value;


            // Every marker-bounded span is removed without Singleline, so spans that cross a
            // newline stay. Then each startstr is deleted while endstr remains: "xSTARTmidENDy"
            // becomes "xSTARTENDy" and then "xENDy".
            Regex rg1 = new Regex("(?<=" + startstr + ").*?(?=" + endstr + ")", RegexOptions.IgnoreCase);
            var str2 = rg1.Replace(sourse, "");
            fullStr = str2.Replace(startstr, "");


        }

        public static string RemoveHTMLTags(string htmlStream)
        {
            if (null == htmlStream)
            {
                throw new Exception("Your input html stream is null!");
            }

            // Whole script and style blocks, including their content, are removed first; otherwise
            // the tag pass below would leave their code behind as text.
            htmlStream = Regex.Replace(htmlStream, @"(<script)[\s\S]*?(</script>)|(<style)[\s\S]*?(</style>)", " ", RegexOptions.IgnoreCase);
            // Entities are replaced with a space, not with their characters, so "&lt;" does not
            // become "<".
            htmlStream = Regex.Replace(htmlStream, @"<[^>]+>|&nbsp;|&amp;|&shy;|&#160;|&#173;|&bull;|&lt;|&gt;", " ", RegexOptions.IgnoreCase);
            // A run of line breaks separated only by whitespace becomes a single "\r\n", which
            // removes the blank lines left behind by the tags that were taken out.
            htmlStream = Regex.Replace(htmlStream, @"(\r\n[\r|\n|\t| ]*\r\n)|(\n[\r|\n|\t| ]*\n)", "\r\n");
            // The character class also holds '|', so runs of tabs, spaces and pipe characters all
            // become a single space.
            htmlStream = Regex.Replace(htmlStream, @"[\t| ]{1,}", " ");      

            return htmlStream.Trim();
        }

        /// <summary>
        /// Serializes jsonData with Json.NET and POSTs it as application/json. It returns true with
        /// the body in content only on status 200; any other received status returns false, with
        /// content replaced by a message naming the status code.
        /// </summary>
        public static bool SendPost(string url, object jsonData, out string content)
        {
            HttpWebRequest request = (HttpWebRequest) HttpWebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json";
            request.Accept = "application/json";
            // The request stream must be written and disposed before GetResponse is called,
            // because disposing the writer finishes the request body.
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                string json = JsonConvert.SerializeObject(jsonData);
                streamWriter.Write(json);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // Error statuses raise WebException, and the response is taken from it so the
                // status can be read. When there is no response, as on DNS or timeout failures,
                // ex.Response is null and the request fails.
                response = (HttpWebResponse) ex.Response;
                if (response == null)
                {
                    content = "HTTP请求失败";
                    return false;
                }
            }

            // When status is not 200, the body is still read in full here before content is
            // overwritten at the end.
            Stream st = response.GetResponseStream();

            //声明一个StreamReader类
            content = string.Empty;
            using (StreamReader reader = new StreamReader(st, Encoding.UTF8))
            {
                content = reader.ReadToEnd();
            }
            st.Close();
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }
            else
            {
                content = "HTTP请求出错:" + response.StatusCode.ToString();
                return false;
            }
        }


        /// <summary>
        /// GETs url and, when token is not empty, sends it as a Bearer Authorization header. It
        /// returns true with the body only on status 200.
        /// </summary>
        public static bool SendGet(string url, out string content,string token = "")
        {
            HttpWebRequest request = (HttpWebRequest) HttpWebRequest.Create(url);
            request.Method = "GET";
            request.ContentType = "application/json";
            request.Accept = "application/json";
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Add("Authorization", "Bearer " + token);
            }
            content = "";
            try
            {
                using (var response = (HttpWebResponse) request.GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    content = string.Empty;
                    if (stream == null)
                    {
                        return false;
                    }
                    StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                    content = reader.ReadToEnd();
                    reader.Close();
                    stream.Close();

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                    else
                    {
                        // For a non-200 response that still arrives without an exception, the body
                        // is parsed as HttpErrorResponse and content becomes the last error's
                        // code. If parsing throws, including on a null errors list, content
                        // becomes the fixed failure message.
                        try
                        {
                            HttpErrorResponse errorResponse = JsonConvert.DeserializeObject<HttpErrorResponse>(content);
                            foreach (HttpErrorResponse.Error error in errorResponse.errors)
                            {
                                content = error.code;
                            }
                        }
                        catch (Exception)
                        {
                            content = "HTTP请求失败";
                        }
                        return false;
                    }
                }
            }
            catch (WebException)
            {

            }
            // GetResponse raises WebException for error statuses and for connection failures. That
            // case is swallowed, so the method returns false with content left as the empty
            // string.
            return false;
        }
    }
}
