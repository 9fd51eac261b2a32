/*
 * Parses one row of the activity workbook and turns text cells into objects: a class name becomes
 * a server-side component Type, and an NPC name becomes an entry from the NPC table. Flag columns
 * are true only for the exact text 是. Insert replaces any entry with the same Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class ActivityObject : IExcelRow
    {
        public byte Id;
        public string Name;
        public string Icon;
        public string Desc;
        public bool IsCopy;
        public Type ComponentType;
        public string NumberLimit;
        public string OpenTime;

        public List<PropObject> Rewards;
        public string RewardString;
        public bool Enable;
        public NpcObject Npc;
        public bool IsSingleActivity;
        public byte MaxScore;
        public int Level;
        public byte Order;
        public string ShortDesc;

        public override string ToString()
        {
            // Short debug text, such as Id=3,Name=Foo.
            return $"Id={Id},Name={Name}";
        }

        public void LoadFromReader(ExcelDataReader.IExcelDataReader reader, Action<string> log)
        {
            // Id is a byte, so values above 255 throw. Columns here are read through ToString, so
            // an empty cell throws instead of defaulting.
            Id = Convert.ToByte(reader.GetValue(0).ToString());
            Name = reader.GetValue(1).ToString();
            Desc = reader.GetValue(2).ToString();
            NumberLimit = reader.GetValue(3).ToString();
            Level = Convert.ToInt32(reader.GetValue(4).ToString());
            OpenTime = reader.GetValue(5).ToString();
            RewardString = reader.GetValue(6).ToString();

            // Starts empty; the reward text is only kept as RewardString here.
            Rewards = new List<PropObject>();
            Icon = reader.GetValue(7).ToString();
            var className = reader.GetValue(9).ToString();
            // Builds an assembly-qualified name so Type.GetType can search the server assembly.
            // The lookup ignores case and returns null, rather than throwing, when the class is
            // not found.
            var typeName = "Photon.MmoDemo.Server.Components.Activity.ActivityDaemon." + className + ", Photon.MmoDemo.Server";
            ComponentType = System.Type.GetType(typeName, false, true);
            if (reader.GetValue(8).ToString() == "是")
            {
                IsCopy = true;
            }

            if (reader.GetValue(10).ToString() == "是")
            {
                Enable = true;
            }

            var npcName = reader.GetValue(11).ToString();
            // Looks the name up in the NPC table, which must already be loaded; no match leaves
            // Npc null.
            var npc = MetaTable<NpcObject>.ItemList.FirstOrDefault(p => p.Name == npcName);
            if (npc != null)
            {
                Npc = npc;
            }

            if (reader.GetValue(12).ToString() == "是")
            {
                IsSingleActivity = true;
            }
            // Both byte columns throw on values above 255.
            MaxScore = Convert.ToByte(reader.GetValue(13).ToString());
            Order = Convert.ToByte(reader.GetValue(14).ToString());
            ShortDesc = reader.GetValue(15).ToString();
        }

        public bool Insert()
        {
            var item = MetaTable<ActivityObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (item != null)
            {
                int index = MetaTable<ActivityObject>.ItemList.IndexOf(item);
                MetaTable<ActivityObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<ActivityObject>.Insert(this);
            return true;
        }

    }

}
