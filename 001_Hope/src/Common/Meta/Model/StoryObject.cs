/*
 * Builds a story step from a spreadsheet row: chapter texts, required level, task type, the target
 * NPC and a list of dialog lines. The NPC is looked up by name in MetaTable<NpcObject>, so that
 * table must be loaded first. The dialog column is split into speaker-tagged lines. Insert
 * replaces the entry with the same Id in place, or appends it.
 */
using System;
using System.Linq;
using Hope.Common.Model;
using MongoDB.Bson;
using ExcelDataReader;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class StoryObject : IExcelRow
    {
        public int Id;
        public string ChapterName;
        public string ChapterTitle;
        public int Level;
        public string TaskDetail;
        public string BarDetail;
        public string TaskType;
        public NpcObject TargetNpc;
        public System.Collections.Generic.List<StoryDialogItem> Dialogs;
        public string TitleName;
        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = Convert.ToInt32(reader.GetValue(0).ToString());
            ChapterName = reader.GetValue(1).ToString();
            ChapterTitle = reader.GetValue(2).ToString();
            Level = Convert.ToInt32(reader.GetValue(3).ToString());
            TaskDetail = reader.GetValue(4).ToString();
            BarDetail = reader.GetValue(5).ToString();
            TaskType = reader.GetValue(6).ToString();
            // The predicate reads column 7 again for each NPC it checks. The match is on exact
            // Name.
            TargetNpc = MetaTable<NpcObject>.ItemList.FirstOrDefault(p => p.Name == reader.GetValue(7).ToString());
            if (TargetNpc == null)
            {
                // log is called directly, not with ?.Invoke, so a null log throws here whenever
                // the NPC is not found.
                log("*** 未找到地图单位: " + this.Id.ToString() + "/" + reader.GetValue(7).ToString());
            }

            var dialogsString = reader.GetValue(8).ToString();
            // Format is "A=text#B=text". RemoveEmptyEntries drops empty pieces from repeated '#',
            // so the IsNullOrEmpty check below never fires.
            var ss = dialogsString.Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
            Dialogs = new System.Collections.Generic.List<StoryDialogItem>();
            foreach (var s in ss)
            {
                if (string.IsNullOrEmpty(s))
                {
                    continue;
                }

                var p = s.Split(new string[] { "=" }, StringSplitOptions.None);
                // A line whose text contains '=' splits into more than two parts and is dropped
                // silently.
                if (p.Length != 2)
                {
                    continue;
                }
                // Only the exact tag "A" marks the line as the player's own; any other tag counts
                // as the other speaker. Example: "A=hi#B=yo" gives two items, IsSelf true and then
                // false.
                var selfFlag = p[0];
                var content = p[1];
                StoryDialogItem item = new StoryDialogItem
                {
                    IsSelf = selfFlag == "A" ? true : false,
                    Content = content
                };
                Dialogs.Add(item);
            }
            TitleName = reader.GetString(9);
        }

        public bool Insert()
        {
            var exist = MetaTable<StoryObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (exist != null)
            {
                var index = MetaTable<StoryObject>.ItemList.IndexOf(exist);
                MetaTable<StoryObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<StoryObject>.Insert(this);
                return true;
            }
        }
    }
}
