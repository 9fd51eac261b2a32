/*
 * Loads a spell with five level descriptions and five gain tables from a spreadsheet row. Each
 * gain table is built by ParseGain, which resolves gain names against MetaTable<GainObject>, so
 * that table must be loaded first. Insert replaces the entry with the same Id in place, or appends
 * it. ParseGain is public and static, so callers outside the loader can reuse it with the same
 * text format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Hope.Common;
using Hope.Common.Code;
using MongoDB.Bson;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class SpellObject : IExcelRow
    {
        public int Id;
        public string Name;
        public SpellCategory Category;
        public string Icon;
        public string Level1;
        public string Level2;
        public string Level3;
        public string Level4;
        public string Level5;
        public bool PlayerOnly;
        public Dictionary<GainObject, short> Level1GainList = new Dictionary<GainObject, short>();
        public Dictionary<GainObject, short> Level2GainList = new Dictionary<GainObject, short>();
        public Dictionary<GainObject, short> Level3GainList = new Dictionary<GainObject, short>();
        public Dictionary<GainObject, short> Level4GainList = new Dictionary<GainObject, short>();
        public Dictionary<GainObject, short> Level5GainList = new Dictionary<GainObject, short>();

        public void LoadFromReader(ExcelDataReader.IExcelDataReader reader, Action<string> log)
        {
            Id = MetaFactory.ReadStreamInt(reader, 0);
            Name = reader.GetString(1);
            // Enum.Parse throws ArgumentException when the column text is not a SpellCategory
            // name, which aborts the whole row.
            Category = (SpellCategory)System.Enum.Parse(typeof(SpellCategory), reader.GetString(2));
            Icon = reader.GetString(3);
            // Column 4 is skipped; level descriptions come from columns 5–9.
            Level1 = reader.GetString(5);
            Level2 = reader.GetString(6);
            Level3 = reader.GetString(7);
            Level4 = reader.GetString(8);
            Level5 = reader.GetString(9);

            // Each assignment replaces the dictionary created by the field initialiser. Gain
            // columns 10–14 line up with levels 1–5.
            Level1GainList = ParseGain(reader.GetString(10), log);
            Level2GainList = ParseGain(reader.GetString(11), log);
            Level3GainList = ParseGain(reader.GetString(12), log);
            Level4GainList = ParseGain(reader.GetString(13), log);
            Level5GainList = ParseGain(reader.GetString(14), log);

            var playerOnly = reader.GetString(15);
            if (playerOnly == "是")
            {
                this.PlayerOnly = true;
            }
        }

        public bool Insert()
        {
            var exist = MetaTable<SpellObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (exist != null)
            {
                var index = MetaTable<SpellObject>.ItemList.IndexOf(exist);
                MetaTable<SpellObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<SpellObject>.Insert(this);
                return true;
            }
        }

        /// <summary>
        /// Parses "name:amount|name:amount" into gain-to-amount pairs. Example: " Atk : 5|Def:3"
        /// gives two entries, 5 and 3, after trimming. A null or empty string gives an empty
        /// dictionary.
        /// </summary>
        public static Dictionary<GainObject, short> ParseGain(string str, Action<string> log)
        {
            Dictionary<GainObject, short> result = new Dictionary<GainObject, short>();
            if (string.IsNullOrEmpty(str))
            {
                return result;
            }

            string[] ss = str.Split(new string[] { "|" }, StringSplitOptions.None);
            for (int i = 0; i < ss.Length; i++)
            {
                // An entry without ':' leaves parts with one element, so parts[1] throws
                // IndexOutOfRangeException.
                string[] parts = ss[i].Split(new string[] { ":" }, StringSplitOptions.None);
                string gainName = parts[0].Trim();
                string amountStr = parts[1].Trim();
                GainObject find = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Name == gainName);
                // Unknown names are logged and skipped, so the result can have fewer entries than
                // the text does.
                if (find == null)
                {
                    log?.Invoke("未找到增益A :" + gainName);
                    continue;
                }
                // For a repeated gain the first amount wins and later ones are only logged.
                if (result.ContainsKey(find))
                {
                    log?.Invoke("重复的增益B :" + gainName); continue;
                }
                // Convert.ToInt16 throws on non-numeric text or on values outside -32768..32767.
                result.Add(find, Convert.ToInt16(amountStr));
            }

            return result;
        }
    }
}
