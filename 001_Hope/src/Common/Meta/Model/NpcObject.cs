/*
 * Reads NPC placements from spreadsheet rows. The model and map are resolved by name against the
 * ModelObject and MapObject tables, the position is parsed from an 'x#y' cell, and a Y flag turns
 * on minimap display. Both referenced tables must be loaded before NPC rows, and Insert keeps only
 * the first NPC for each Id.
 */
using ExcelDataReader;
using Hope.Common.Meta;
using Hope.Common.Model;
using System;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class NpcObject : IExcelRow
    {
        /// <summary>
        /// 编号
        /// </summary>
        public short Id;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name;

        //title
        public string Title;

        /// <summary>
        /// 模型
        /// </summary>
        public ModelObject Model;

        /// <summary>
        /// 地图
        /// </summary>
        public MapObject Map;

        /// <summary> 
        /// 位置
        /// </summary>
        public Vector Position;

        /// <summary>
        /// 描述
        /// </summary>
        public string Desc;

        public bool ShowInMiniMap;

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = MetaFactory.ReadStreamShort(reader, 0);
            Name = reader.GetString(1);
            Title = reader.GetString(2);

            // When no exact Name matches, the miss is logged with the NPC name, and Model is set
            // to null rather than left unchanged.
            var modelName = reader.GetString(3);
            var item = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Name == modelName);
            if (item == null)
            {
                log("地图单位模型未找到 " + Name + "," + modelName);
            }
            this.Model = item;

            // The map is matched by MapObject.Name; a miss is logged and Map is set to null.
            var mapName = reader.GetString(4);
            var map = MetaTable<MapObject>.ItemList.FirstOrDefault(p => p.Name == mapName);
            if (map==null)
            { 
                log?.Invoke("地图未找到" + Name + "|" + mapName);
            }
            Map = map;

            // The cell holds 'x#y' text, so '12.5#30' gives (12.5, 30). An empty cell leaves
            // Position at its default.
            if (!string.IsNullOrEmpty(reader.GetString(5)))
            {
                string[] arr = reader.GetString(5).Split('#');
                Position.X = Convert.ToSingle(arr[0]);
                Position.Y = Convert.ToSingle(arr[1]);
            }

            // Only an exact uppercase Y turns the flag on.
            if (reader.GetString(6) == "Y")
                ShowInMiniMap = true;

            Desc = reader.GetString(7);
        }

        /// <summary>
        /// A duplicate Id is rejected with false, and the first entry stays.
        /// </summary>
        public bool Insert()
        {
            var ex = MetaTable<NpcObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (ex != null)
            {
                return false;
            }
            else
            {
                MetaTable<NpcObject>.Insert(this);
                return true;
            }
        }
    }
}
