/*
 * Turns one spreadsheet row into a battle unit set and stores it in the shared table for that
 * type. The row holds an id and a name, ten PveAiObject slots (B1–B5 and F1–F5) matched by id, an
 * experience value, an AI type found by reflection, a unit name and a model matched by name. The
 * PveAiObject and ModelObject tables must already be loaded, because slots and models are matched
 * against their ItemList contents at read time. Insert then stores the object, keyed by Id.
 */
using ExcelDataReader;
using Hope.Common.Meta.Model;
using System;
using System.Linq;
using System.Text;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class BattleUnitSetObject : IExcelRow
    {
        public Int16 Id;
        public String Name;
        public PveAiObject B1;
        public PveAiObject B2;
        public PveAiObject B3;
        public PveAiObject B4;
        public PveAiObject B5;
        public PveAiObject F1;
        public PveAiObject F2;
        public PveAiObject F3;
        public PveAiObject F4;
        public PveAiObject F5;
        public Int32 Exp;
        public Type IqType;
        public String UnitName;
        public ModelObject ModelMeta; 

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            this.Id = Convert.ToInt16(reader.GetValue(0).ToString());
            this.Name = Convert.ToString(reader.GetValue(1).ToString());
            
            // Each slot cell is converted inside the lambda, so the conversion runs once for each
            // candidate in the table. A non-numeric cell throws FormatException only when the
            // table is non-empty. An id with no match leaves the slot null, and nothing is logged.
            this.B1 = MetaTable<PveAiObject>.ItemList.FirstOrDefault(p => p.Id == Convert.ToInt32(reader.GetValue(2).ToString()));
            this.B2 = MetaTable<PveAiObject>.ItemList.FirstOrDefault(p => p.Id == Convert.ToInt32(reader.GetValue(3).ToString()));
            this.B3 = MetaTable<PveAiObject>.ItemList.FirstOrDefault(p => p.Id == Convert.ToInt32(reader.GetValue(4).ToString()));
            this.B4 = MetaTable<PveAiObject>.ItemList.FirstOrDefault(p => p.Id == Convert.ToInt32(reader.GetValue(5).ToString()));
            this.B5 = MetaTable<PveAiObject>.ItemList.FirstOrDefault(p => p.Id == Convert.ToInt32(reader.GetValue(6).ToString()));

            this.F1 = MetaTable<PveAiObject>.ItemList.FirstOrDefault(p => p.Id == Convert.ToInt32(reader.GetValue(7).ToString()));
            this.F2 = MetaTable<PveAiObject>.ItemList.FirstOrDefault(p => p.Id == Convert.ToInt32(reader.GetValue(8).ToString()));
            this.F3 = MetaTable<PveAiObject>.ItemList.FirstOrDefault(p => p.Id == Convert.ToInt32(reader.GetValue(9).ToString()));
            this.F4 = MetaTable<PveAiObject>.ItemList.FirstOrDefault(p => p.Id == Convert.ToInt32(reader.GetValue(10).ToString()));
            this.F5 = MetaTable<PveAiObject>.ItemList.FirstOrDefault(p => p.Id == Convert.ToInt32(reader.GetValue(11).ToString()));

            this.Exp = Convert.ToInt32(reader.GetValue(12).ToString());
            // Column 13 is a bare class name that is placed into an assembly-qualified name. With
            // throwOnError false and ignoreCase true, an unknown name gives null instead of an
            // exception, and nothing is logged.
            this.IqType = Type.GetType("Photon.MmoDemo.Server.Battle.Ai." + reader.GetValue(13).ToString() + ", Photon.MmoDemo.Server", false, true);
            this.UnitName = reader.GetString(14);
            var modelName = reader.GetString(15);
            // The model is matched by exact name and the first match wins. Only a missing model is
            // reported through log, which is called without a null check.
            this.ModelMeta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Name == modelName);
            if(this.ModelMeta == null)
            {
                log("战斗组合,模型不存在 " + this.Id + "," + modelName);
            }
        }

        public bool Insert()
        {
            // Insert replaces an entry with the same Id at its current list position, or appends
            // through MetaTable.Insert otherwise. Both paths return true.
            var find = MetaTable<BattleUnitSetObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (find != null)
            {
                var index = MetaTable<BattleUnitSetObject>.ItemList.IndexOf(find);
                MetaTable<BattleUnitSetObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<BattleUnitSetObject>.Insert(this);
            return true;
        }
    }
}
