/*
 * Turns one spreadsheet row into a PVE battle unit and stores it in the PveAiObject table, keyed
 * by Id. The model is matched by name in ModelObject. Stats, gains and skills are read next, and
 * the gains and skills use MetaFactory parsers. Star and quality tier are set last. The Id is read
 * outside the try block, so a bad id throws to the caller, while later errors are logged and leave
 * a partly filled object. BattleUnitSetObject matches its slots against this table, so this table
 * must be loaded first.
 */
using ExcelDataReader;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class PveAiObject : IExcelRow
    {
        public int Id;
        public string Name;
        public string Desc;
        public Dictionary<BattleInstructionObject, byte> Skills = new Dictionary<BattleInstructionObject, byte>();
        public ModelObject Model;
        public Int32 Hp;
        public Int32 Mp;
        public Int32 Ap;
        public Int32 Sp;
        public Int32 Defense;
        public Int32 Mf;
        public Single Level;
        public List<IntItem> Gains;

        public byte Star;
        public AnimalQualityTypeCode QualityTypeCode;

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            this.Id = System.Convert.ToInt32(reader.GetValue(0).ToString());
            try
            {

                this.Name = System.Convert.ToString(reader.GetValue(1).ToString());
                this.Desc = System.Convert.ToString(reader.GetValue(2).ToString());
                var meshOrModelName = System.Convert.ToString(reader.GetValue(3).ToString());
                var model = MetaTable<ModelObject>.ItemList.FirstOrDefault(p=>p.Name == meshOrModelName);
                // A missing model logs the problem and returns early. Stats stay zero, Gains stays
                // null and Skills stays an empty dictionary.
                if(model == null)
                {
                    log("战斗单位模型不存在 " + this.Name);
                    return;
                }
                this.Model = model;
                this.Level = Convert.ToSingle(reader.GetValue(4).ToString());
                this.Hp = Convert.ToInt32(reader.GetValue(5).ToString());
                this.Mp = Convert.ToInt32(reader.GetValue(6).ToString());
                this.Ap = Convert.ToInt32(reader.GetValue(7).ToString());
                this.Sp = Convert.ToInt32(reader.GetValue(8).ToString());
                this.Defense = Convert.ToInt32(reader.GetValue(9).ToString());
                this.Mf = Convert.ToInt32(reader.GetValue(10).ToString());
                this.Gains = MetaFactory.ParseGain(reader.GetValue(11).ToString(), log);
                // When the skill cell is null or empty, Skills keeps its initial empty dictionary.
                if (reader.GetValue(12) != null && string.IsNullOrEmpty(reader.GetValue(12).ToString()) == false)
                {
                    this.Skills = MetaFactory.ParseSkill(reader.GetValue(12).ToString(), log);
                }
                // Quality defaults to 名将, and stars 6 and 7 raise it to 神将 and 仙将. Star is capped
                // at 5, but the tier is chosen from the uncapped value. So 7 gives Star 5 with 仙将,
                // while 8 gives Star 5 with 名将.
                QualityTypeCode = AnimalQualityTypeCode.名将;
                byte star = System.Convert.ToByte(reader.GetValue(13).ToString());
                this.Star = star;
                if (this.Star > 5)
                {
                    this.Star = 5;
                }
                if (star == 6)
                {
                    QualityTypeCode = AnimalQualityTypeCode.神将;
                }
                else if (star == 7)
                {
                    QualityTypeCode = AnimalQualityTypeCode.仙将;
                }
            }
            catch (Exception exp)
            {
                // Any exception after the Id is logged here together with the Id. Fields already
                // set are kept, and the object is not marked as invalid.
                if (log != null) log("解析战斗单位出错啦:" + this.Id.ToString() + ",message=" + exp.Message);
            }
        }

        public bool Insert()
        {
            var find = MetaTable<PveAiObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (find != null)
            {
                var index = MetaTable<PveAiObject>.ItemList.IndexOf(find);
                MetaTable<PveAiObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<PveAiObject>.Insert(this);
            return true;
        }
    }
}
