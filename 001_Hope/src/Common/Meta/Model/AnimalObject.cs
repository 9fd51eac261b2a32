/*
 * Holds one row of the general table read from a spreadsheet, and gives the colour and base-effect
 * helpers that display and battle code use. LoadFromReader fills the fields column by column and
 * resolves the model name and every skill name against MetaTable<ModelObject> and
 * MetaTable<SpellObject>, so those tables must be loaded before this one. ParseStar turns each
 * comma-separated skill cell into ByteItem pairs of spell id and value. Insert then places the row
 * in MetaTable<AnimalObject>, replacing any entry that has the same Id.
 */
using ExcelDataReader;
using Hope.Common.Code;
using Hope.Common.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class AnimalObject : IExcelRow
    {
        /// <summary>
        /// 奇将底座Buff名称
        /// 用于战报，所以保存名称
        /// 而不是附属数组
        /// 后者在AnimalInfo类中
        /// </summary>
        public string DefaultSkillName;
        private BattleInstructionObject defaultBattleInstruction;
        public short Id;
        public string AnimalName;
        public CountryTypeCode Country;
        public AnimalQualityTypeCode Quality;
        public int HpInit;
        public int MpInit;
        public int ApInit;
        public int SpInit;
        public int GrowthMin;

        public int GrowthMax;

        public SpellTypeCode SpellType;
        public ModelObject PrefabModel;
        /// <summary>
        /// Skills for star levels 0 through 7, each a list of spell id and value pairs that
        /// ParseStar builds from columns 12 to 19.
        /// </summary>
        public List<ByteItem> Star0;
        public List<ByteItem> Star1;
        public List<ByteItem> Star2;
        public List<ByteItem> Star3;
        public List<ByteItem> Star4;
        public List<ByteItem> Star5;
        public List<ByteItem> Star6;
        public List<ByteItem> Star7;
        public List<ByteItem> DefaultSkill;
        public byte StarScore;
        public string Desc;
        public bool Enable;
        public int LimitAmount;

        /// <summary>
        /// 获取奇将底座
        /// 神将=> 神将底座
        /// 仙将=> 仙将底座
        /// 名将=> （没有）
        /// 唯将=> （没有）
        /// 封侯神将、稀有神将=> 神将底座
        /// </summary>
        /// <param name="qualityTypeCode"></param>
        /// <returns></returns>
        public BottomEffectType GetBottomEffect(AnimalQualityTypeCode qualityTypeCode)
        {
            // The result comes from the argument, not from the Quality field. 名将, 唯将 and any other
            // quality fall through to Nil, while 封侯神将 and 稀有神将 share the 神将 base.
            if (qualityTypeCode == AnimalQualityTypeCode.神将)
            {
                return BottomEffectType.神将底座;
            }
            if (qualityTypeCode == AnimalQualityTypeCode.仙将)
            {
                return BottomEffectType.仙将底座;
            }
            if (qualityTypeCode == AnimalQualityTypeCode.封侯神将)
            {
                return BottomEffectType.神将底座;
            }
            if (qualityTypeCode == AnimalQualityTypeCode.稀有神将)
            {
                return BottomEffectType.神将底座;
            }
            return BottomEffectType.Nil;
        }

        /// <summary>
        /// 返回颜色
        /// </summary>
        /// <returns></returns>
        public string Color()
        {
            // Returns a hex colour string. 稀有神将 and 封侯神将 share one case, and every quality not
            // listed, 仙将 included, gets the default value.
            switch (Quality)
            {
                case AnimalQualityTypeCode.名将: return "#88e7e7";
                case AnimalQualityTypeCode.神将: return "#FF0000";
                case AnimalQualityTypeCode.稀有神将:
                case AnimalQualityTypeCode.封侯神将: return "#cccc00";
                default: return "#4472C4";
            }
        }

        /// <summary>
        /// 武将颜色名称
        /// </summary>
        /// <param name="name">用传入的名称替换武将名称</param>
        /// <returns></returns>
        public string ColorName(string name = "")
        {
            // A null or empty name falls back to AnimalName. For example, with name "X" the result
            // is a rich-text color tag wrapping X, using Color() for the current Quality.
            if (string.IsNullOrEmpty(name))
            {
                return "<color=" + Color() + ">" + AnimalName + "</color>";
            }
            return "<color=" + Color() + ">" + name + "</color>";
        }

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            this.Id = Convert.ToInt16(reader.GetValue(0).ToString());
            this.AnimalName = reader.GetValue(1).ToString().Trim('"');
            string countryStr = reader.GetValue(2).ToString().Trim('"');
            CountryTypeCode countryTypeCode;
            // Country or quality text that does not parse leaves the field at its previous value,
            // which is the enum default on a fresh object, and nothing is logged.
            if (Enum.TryParse(countryStr, out countryTypeCode))
            {
                this.Country = countryTypeCode;
            }
            string qualityStr = reader.GetValue(3).ToString().Trim('"');
            AnimalQualityTypeCode qualityTypeCode;
            if (Enum.TryParse(qualityStr, out qualityTypeCode))
            {
                this.Quality = qualityTypeCode;
            }
            this.HpInit = Convert.ToInt32(reader.GetValue(4).ToString());
            this.MpInit = Convert.ToInt32(reader.GetValue(5).ToString());
            this.ApInit = Convert.ToInt32(reader.GetValue(6).ToString());
            this.SpInit = Convert.ToInt32(reader.GetValue(7).ToString());
            // The growth columns go through Convert.ToInt16, so values outside the short range
            // throw even though the fields are int.
            this.GrowthMin = Convert.ToInt16(reader.GetValue(8).ToString());
            this.GrowthMax = Convert.ToInt16(reader.GetValue(9).ToString());

    

            // A missing model is logged by Id, PrefabModel stays null and loading continues.
            this.PrefabModel = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Name == reader.GetValue(10).ToString());
            if (PrefabModel == null)
            {
                log?.Invoke("***模型未找到 " + Id);
            }
            // Unlike country and quality, an unknown spell type throws here instead of being
            // skipped.
            this.SpellType = (SpellTypeCode)Enum.Parse(typeof(SpellTypeCode), reader.GetString(11));
            string star0 = reader.GetString(12);
            string star1 = reader.GetString(13);
            string star2 = reader.GetString(14);
            string star3 = reader.GetString(15);
            string star4 = reader.GetString(16);
            string star5 = reader.GetString(17);
            string star6 = reader.GetString(18);
            string star7 = reader.GetString(19);

            // Each star cell is parsed on its own. Skills that are not found are dropped and
            // logged, so a list can be shorter than its cell.
            this.Star0 = ParseStar(star0, log);
            this.Star1 = ParseStar(star1, log);
            this.Star2 = ParseStar(star2, log);
            this.Star3 = ParseStar(star3, log);
            this.Star4 = ParseStar(star4, log);
            this.Star5 = ParseStar(star5, log);
            this.Star6 = ParseStar(star6, log);
            this.Star7 = ParseStar(star7, log);
            this.StarScore = Convert.ToByte(reader.GetValue(20).ToString());
            this.Desc = reader.GetString(21);

            // Column 22 is not read, and the default skill comes from column 23.
            string defaultSkillStr = reader.GetString(23);
            this.DefaultSkill = ParseStar(defaultSkillStr, log);

            // Only the exact text 是 enables the row. Anything else leaves Enable false.
            if (reader.GetValue(24) != null && reader.GetValue(24).ToString() == "是")
            {
                this.Enable = true;
            }

            this.LimitAmount = Convert.ToInt32(reader.GetValue(25).ToString());
        }

        /// <summary>
        /// Splits a cell such as "A#3,B#5" on commas into entries, then splits each entry on '#'
        /// into spell name and value. That example gives two ByteItems with the ids of spells A and
        /// B and the values 3 and 5. The spell Id is narrowed by a byte cast, while the value goes
        /// through Convert.ToByte, which throws above 255.
        /// </summary>
        private static List<ByteItem> ParseStar(string str, Action<string> log)
        {
            List<ByteItem> results = new List<ByteItem>();
            string[] strs = str.Split(',');
            {
                foreach (var item in strs)
                {
                    string[] arr2 = item.Split('#');
                    SpellObject spell = MetaTable<SpellObject>.ItemList.FirstOrDefault(p => p.Name == arr2[0]);
                    if (spell == null)
                    {
                        log("武将技能未找到 " + arr2[0] + "---" + str);
                        continue;
                    }
                    ByteItem data = new ByteItem() { Id = (byte)spell.Id, V = Convert.ToByte(arr2[1]) };
                    results.Add(data);
                }
            }
            return results;
        }

        #region 插入或更新服务器
        /// <summary>
        /// Works as an upsert by Id. An existing entry with the same Id is replaced in place and
        /// keeps its position; otherwise the row is appended through MetaTable.Insert. Both paths
        /// return true.
        /// </summary>
        public bool Insert()
        {
            AnimalObject animal = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (animal != null)
            {
                int index = MetaTable<AnimalObject>.ItemList.IndexOf(animal);
                MetaTable<AnimalObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<AnimalObject>.Insert(this);
            return true;
        }
        #endregion
    }
}
