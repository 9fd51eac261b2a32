/*
 * Describes one building at one level from a spreadsheet row: its upgrade resource costs and
 * duration, its prerequisite building, and the item it can produce with that item's cost and time.
 * Cells are read in a fixed order from columns 0 to 21. The produced item is looked up by name in
 * MetaTable<PropObject>, so that table must be loaded first. Insert replaces the entry with the
 * same Id in place, or appends it.
 */
using System;
using System.Linq;
using MongoDB.Bson;

namespace Hope.Common.Meta.Model
{
    //单个建筑的数据
    [Serializable]
    public class SLGBuildingObject : IExcelRow
    {
        public int Id;
        public byte BuildingId;
        public string Name;
        public byte OrderId;
        public string Desc;
        public string GainDesc;
        public string Sprite;
        public byte Level;
        public int RequireGrain;
        public int RequireWood;
        public int RequireMine;
        public int RequireIron;
        public int Duration;
        /// <summary>
        /// A name and level taken as plain text and a number. Nothing here checks that the named
        /// building exists.
        /// </summary>
        public string RequireBuilding;
        public byte RequireBuildingLevel;
        public string MakePropButtonName;
        public PropObject Prop;
        public int PropAmount;
        public int MakePropTime;
        public string MakeAlert;
        public int MakeUseWood;//制作消耗木材
        public int MakeUseGrain;//制作消耗粮食

        public void LoadFromReader(ExcelDataReader.IExcelDataReader reader, Action<string> log)
        {
            // Text cells use GetValue(...).ToString(), so an empty text column throws instead of
            // giving an empty string.
            Id = MetaFactory.ReadStreamInt(reader, 0);
            BuildingId = MetaFactory.ReadStreamByte(reader, 1);
            Name = reader.GetValue(2).ToString();
            OrderId = MetaFactory.ReadStreamByte(reader, 3);
            Desc = reader.GetValue(4).ToString();
            GainDesc = reader.GetValue(5).ToString();
            Sprite = reader.GetValue(6).ToString();
            Level = MetaFactory.ReadStreamByte(reader, 7);
            RequireGrain = MetaFactory.ReadStreamInt(reader, 8);
            RequireWood = MetaFactory.ReadStreamInt(reader, 9);
            RequireMine = MetaFactory.ReadStreamInt(reader, 10);
            RequireIron = MetaFactory.ReadStreamInt(reader, 11);
            Duration = MetaFactory.ReadStreamInt(reader, 12);
            RequireBuilding = reader.GetValue(13).ToString();
            RequireBuildingLevel = MetaFactory.ReadStreamByte(reader, 14);
            MakePropButtonName = reader.GetValue(15).ToString();
            var propName = reader.GetValue(16).ToString();
            // Exact-name match against MetaTable<PropObject>. If no item matches, Prop stays null
            // and nothing is logged, unlike the logged lookups in the other loaders.
            Prop = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Name == propName);
            PropAmount = MetaFactory.ReadStreamInt(reader, 17);
            MakePropTime = MetaFactory.ReadStreamInt(reader, 18);
            MakeAlert = reader.GetValue(19).ToString();
            MakeUseWood = MetaFactory.ReadStreamInt(reader, 20);
            MakeUseGrain = MetaFactory.ReadStreamInt(reader, 21);
        }

        public bool Insert()
        {
            var exist = MetaTable<SLGBuildingObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (exist != null)
            {
                var index=MetaTable<SLGBuildingObject>.ItemList.IndexOf(exist);
                MetaTable<SLGBuildingObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<SLGBuildingObject>.Insert(this);
                return true;
            }
        }
    }
}
