/*
 * Turns one spreadsheet row into a battle instruction and registers it in the shared MetaTable
 * list for its type. LoadFromReader must run before Insert, because Insert matches entries on Id.
 * If an entry with that Id already exists, the new object replaces it at the same list position;
 * otherwise it is appended. Two text columns become boolean flags by exact comparison with fixed
 * literals.
 */
using System;
using System.Linq;
using System.Web;
using Hope.Common;
using Hope.Common.Code;
using MongoDB.Bson;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class BattleInstructionObject : IExcelRow
    {
        public int Id;
        public string SkillName;
        public string Desc;
        public string Category;
        public string Icon;
        public string Effect;
        public bool IsAOE;
        public bool IsGain;
        public string Tag;

        public void LoadFromReader(ExcelDataReader.IExcelDataReader reader, Action<string> log)
        {
            Id = MetaFactory.ReadStreamInt(reader, 0);
            SkillName = reader.GetString(1);
            Desc = reader.GetString(2);
            Category = reader.GetString(3);
            Icon = reader.GetString(4);
            Effect = reader.GetString(7);
            Tag = reader.GetString(8);

            // Column 5 is read after columns 7 and 8. Any text other than the exact literal leaves
            // IsAOE unchanged, which is false on a new object.
            var aoe = reader.GetString(5);
            if (aoe == "群法")
            {
                IsAOE = true;
            }

            var isGain = reader.GetString(6);
            if (isGain == "友方")
            {
                IsGain = true;
            }
        }

        /// <summary>
        /// Both branches return true, so callers cannot tell a replacement from a new entry by the
        /// result.
        /// </summary>
        public bool Insert()
        {
            var exist = MetaTable<BattleInstructionObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (exist != null)
            {
                var index = MetaTable<BattleInstructionObject>.ItemList.IndexOf(exist);
                MetaTable<BattleInstructionObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<BattleInstructionObject>.Insert(this);
                return true;
            }
        }
    }
}
