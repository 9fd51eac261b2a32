/*
 * Describes teleport points read from spreadsheet rows: a source name, a target name, the teleport
 * coordinates and the spawn coordinates at the target. Both coordinate pairs are parsed from 'x#y'
 * text, and Insert keeps only the first entry per Id.
 */
using ExcelDataReader;
using Hope.Common.Model;
using System;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// 传送点
    /// </summary>
    [Serializable]
    public class TeleporterObject: IExcelRow
    {
        public int Id;
        public string From;//名称
        public string Target;//目标点
        public Vector TeleportPosition;//传送点坐标
        public Vector BornPosition;//目标点出生坐标

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = Convert.ToInt32(reader.GetValue(0).ToString());
            From = reader.GetValue(1).ToString();
            Target = reader.GetValue(2).ToString();

            // The cells hold 'x#y' text, so '5#7.5' gives (5, 7.5). An empty cell leaves the
            // vector at its default, and a value without '#' throws IndexOutOfRangeException.
            if (!string.IsNullOrEmpty(reader.GetValue(3).ToString()))
            {
                string[] arr = reader.GetValue(3).ToString().Split('#');
                TeleportPosition.X = Convert.ToSingle(arr[0]);
                TeleportPosition.Y = Convert.ToSingle(arr[1]);
            }

            if (!string.IsNullOrEmpty(reader.GetValue(4).ToString()))
            {
                string[] arr = reader.GetValue(4).ToString().Split('#');
                BornPosition.X = Convert.ToSingle(arr[0]);
                BornPosition.Y = Convert.ToSingle(arr[1]);
            }
        }

        /// <summary>
        /// Duplicate Ids are not stored, and false tells the caller the row was dropped.
        /// </summary>
        public bool Insert()
        {
            var ex = MetaTable<TeleporterObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (ex != null)
            {
                return false;
            }
            else
            {
                MetaTable<TeleporterObject>.Insert(this);
                return true;
            }
        }
    }
}
