/*
 * Holds one playable character row and a static formula that turns allocated points into base
 * attributes. LoadFromReader parses the race and gender text, then resolves the model name against
 * MetaTable<ModelObject> and two skill names against MetaTable<SpellObject>, logging each one that
 * is missing, so those tables have to be loaded first. Insert upserts the row into
 * MetaTable<CharacterObject> by Id.
 */
using ExcelDataReader;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using System;
using System.Linq;

namespace Hope.Common.Meta.Model
{

    [Serializable]
    public class CharacterObject : IExcelRow
    {

        /// <summary>
        /// 用于计算角色属性，反求潜力预算使用
        /// </summary>
        /// <returns></returns>
        public static void CalculateAttribute(int hpPoint, int mpPoint, int apPoint, int spPoint, out int hpValue, out int mpValue, out int apValue, out int spValue)
        {
            // Each attribute starts from a fixed base and adds a fixed step per point: HP and MP
            // use 200 plus 50 per point, AP uses 60 plus 10, and SP uses 20 plus 2. For example, 3
            // HP points and 5 SP points give hpValue 350 and spValue 30. Negative points lower the
            // values in the same way.
            hpValue = 200;
            mpValue = 200;
            apValue = 60;
            spValue = 20;
            hpValue = hpValue + (hpPoint * 50);
            mpValue = mpValue + (mpPoint * 50);
            apValue = apValue + (apPoint * 10);
            spValue = spValue + (spPoint * 2);
        }

        public byte Id;

        public string CharacterName;
        public string Desc;



        public RaceTypeCode Race;

        public GenderTypeCode Gender;

        public ModelObject ModelMeta;
        public SpellObject Skill1;

        public SpellObject Skill2;


        public string RaceDesc1;

        public string RaceDesc2;

        public string RaceDesc3;
        public string RaceDesc4;

        public bool Enable;


        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            // Id goes through Convert.ToByte, so ids above 255 throw.
            Id = Convert.ToByte(reader.GetValue(0).ToString());
            CharacterName = Convert.ToString(reader.GetValue(1).ToString());
            RaceTypeCode raceTypeCodeResult;
            // The TryParse results are not checked, so race or gender text that cannot be parsed
            // leaves the enum default in the field.
            Enum.TryParse(reader.GetValue(2).ToString(), out raceTypeCodeResult);
            this.Desc = reader.GetValue(3).ToString();
            GenderTypeCode genderTypeCodeResult;
            Enum.TryParse(reader.GetValue(4).ToString(), out genderTypeCodeResult);
            this.Gender = genderTypeCodeResult;
            this.Race = raceTypeCodeResult;
            string modelName = reader.GetValue(5).ToString();
            this.ModelMeta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Name == modelName);
            if (ModelMeta == null)
            {
                log("*** 角色模型未找到" + CharacterName + "," + modelName);
            }
            // Each skill cell is read again for the log message. A missing skill leaves the field
            // null and does not stop the load.
            this.Skill1 = MetaTable<SpellObject>.ItemList.FirstOrDefault(p => p.Name == reader.GetValue(6).ToString());
            if (this.Skill1 == null)
            {
                log("*** 角色技能1未找到" + CharacterName + "," + reader.GetValue(6).ToString());
            }
            this.Skill2 = MetaTable<SpellObject>.ItemList.FirstOrDefault(p => p.Name == reader.GetValue(7).ToString());
            if (this.Skill2 == null)
            {
                log("*** 角色技能2未找到" + CharacterName + "," + reader.GetValue(7).ToString());
            }

            this.RaceDesc1 = reader.GetValue(8).ToString();
            this.RaceDesc2 = reader.GetValue(9).ToString();
            this.RaceDesc3 = reader.GetValue(10).ToString();
            this.RaceDesc4 = reader.GetValue(11).ToString();
            // Only the exact text 是 sets Enable.
            if (reader.GetValue(12) != null && reader.GetValue(12).ToString() == "是")
            {
                this.Enable = true;
            }
        }


        #region 插入或更新服务器
        /// <summary>
        /// Replaces an entry with the same Id in place, or appends the row. Both paths return true.
        /// </summary>
        public bool Insert()
        {
            CharacterObject meta = MetaTable<CharacterObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (meta != null)
            {
                int index = MetaTable<CharacterObject>.ItemList.IndexOf(meta);
                MetaTable<CharacterObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<CharacterObject>.Insert(this);
            return true;
        }
        #endregion
    }
}
