/*
 * Turns one spreadsheet row into an equipment entry. Each entry has separate base gains, level-up
 * prices and level-up quality requirements for animal and player roles. Gains are "name:value"
 * pairs joined by '|' and resolved against the GainObject table, so that table must be loaded
 * first. Requirements are "quality#min#max" triples joined by '|'. The first Insert for an Id also
 * registers a matching PropObject with the same Id, so the equipment also exists as a prop.
 */
using ExcelDataReader;
using Hope.Common.Code;
using Hope.Common.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class EquipmentObject : IExcelRow
    {
        public Int16 Id;
        public String Name;
        public Int32 Level;
        public QualityTypeCode Quality;
        public String Desc;
        public EquipmentPartTypeCode Part;
        public string Icon;

        //用于兽类角色
        public List<IntItem> AnimalBaseGain = new List<IntItem>();
        public Int32 AnimalLevelUpPrice;
        public List<RandomEquipRequirementItem> AnimalLevelUpProps;

        //用于玩家角色
        public List<IntItem> PlayerBaseGain = new List<IntItem>();
        public Int32 PlayerLevelUpPrice;
        public List<RandomEquipRequirementItem> PlayerLevelUpProps;


        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            // The sheet id is shifted by 10000, so sheet id 5 becomes 10005. The sum must still
            // fit Int16, so sheet ids must stay at or below 22767.
            this.Id = (Int16)(MetaFactory.ReadStreamShort(reader, 0) + 10000);
            this.Name = reader.GetString(1);
            this.Level = MetaFactory.ReadStreamInt(reader, 2);
            //品质类型
            this.Quality = (QualityTypeCode)Enum.Parse(typeof(QualityTypeCode), reader.GetString(3));
            //描述
            this.Desc = reader.GetString(4);
            //装备类型
            this.Part = (EquipmentPartTypeCode)Enum.Parse(typeof(EquipmentPartTypeCode), reader.GetString(5));
            this.Icon = reader.GetString(6);

            //用于兽类角色
            this.AnimalBaseGain = ParseGain(reader.GetString(7), log);

            this.AnimalLevelUpPrice = MetaFactory.ReadStreamInt(reader, 8);
            // An empty requirement cell gives an empty list rather than null, so readers of
            // AnimalLevelUpProps can iterate without a check.
            var animalProps = reader.GetString(9);
            if (string.IsNullOrEmpty(animalProps))
            {
                this.AnimalLevelUpProps = new List<RandomEquipRequirementItem>();
            }
            else
            {
                this.AnimalLevelUpProps = ParseProps(animalProps, log);
            }

            //用于玩家角色
            this.PlayerBaseGain = ParseGain(reader.GetString(10), log);

            this.PlayerLevelUpPrice = MetaFactory.ReadStreamInt(reader, 11);
            var playerProps = reader.GetString(12);
            // This is the same empty-cell rule as the animal column, applied to the player
            // requirements.
            if (string.IsNullOrEmpty(playerProps))
            {
                this.PlayerLevelUpProps = new List<RandomEquipRequirementItem>();
            }
            else
            {
                this.PlayerLevelUpProps = ParseProps(playerProps, log);
            }
        }

        /// <summary>
        /// The string is split on '|' and then on '#'. For example, "蓝色#1#3|金色#0#1" yields two
        /// requirements. A piece with fewer than three parts throws IndexOutOfRangeException.
        /// </summary>
        public static List<RandomEquipRequirementItem> ParseProps(string str, Action<string> log)
        {
            List<RandomEquipRequirementItem> requirements = new List<RandomEquipRequirementItem>();
            var splitItems = str.Split('|');
            for (int i = 0; i < splitItems.Length; i++)
            {
                var item = splitItems[i];
                var itemSplit = item.Split('#');
                var qualityName = itemSplit[0];
                // Min and max are converted before the quality is checked. A bad number therefore
                // throws even when the quality name is also invalid.
                var min = Convert.ToInt32(itemSplit[1]);
                var max = Convert.ToInt32(itemSplit[2]);
                QualityTypeCode code;
                // An unknown quality name is logged, only when log is non-null, and that piece is
                // skipped.
                if (!Enum.TryParse<QualityTypeCode>(qualityName, out code))
                {
                    if (log != null) log("装备里发现了错误的品质: " + qualityName);
                }
                else
                {
                    var requirement = new RandomEquipRequirementItem();
                    requirement.Quality = code;
                    requirement.Min = min;
                    requirement.Max = max;
                    requirements.Add(requirement);
                }

            }
            return requirements;
        }

        /// <summary>
        /// An empty string returns an empty list. Otherwise, "A:50|B:200" yields two IntItems
        /// holding the Ids of the gains named A and B, with values 50 and 200. A piece without ':'
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static List<IntItem> ParseGain(string str, Action<string> log)
        {
            List<IntItem> gainBases = new List<IntItem>();
            if (string.IsNullOrEmpty(str)) return gainBases;
            var splitItems = str.Split('|');
            for (int i = 0; i < splitItems.Length; i++)
            {
                var item = splitItems[i];
                var itemSplit = item.Split(':');
                var gainName = itemSplit[0];
                var baseValue = Convert.ToInt32(itemSplit[1]);
                var gain = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Name == gainName);
                if (gain == null)
                {
                    // Unlike ParseProps, this call does not check log for null. Callers must pass
                    // a log delegate whenever a gain name might not resolve.
                    log("装备里发现了错误的属性: " + gainName);
                }
                else
                {
                    var gainBase = new IntItem();
                    gainBase.Id = gain.Id;
                    gainBase.V = baseValue;
                    gainBases.Add(gainBase);
                }
            }
            return gainBases;
        }

        public bool Insert()
        {
            // When the Id already exists, the entry is replaced in place and the method returns
            // before the PropObject is built. Loading the same row again therefore adds no second
            // prop.
            var find = MetaTable<EquipmentObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (find != null)
            {
                var index = MetaTable<EquipmentObject>.ItemList.IndexOf(find);
                MetaTable<EquipmentObject>.ItemList[index] = this;
                return true;
            }
            MetaTable<EquipmentObject>.Insert(this);

            // The prop copies the id, name, description and icon, with a stack of 1. Its quality
            // is always white, whatever this.Quality holds.
            var prop = new PropObject()
            {
                Id = this.Id,
                Name = this.Name,
                Desc = this.Desc,
                FunctionTypeName = "普通装备",
                Icon = this.Icon,
                Stack = 1,
                Enable = true,
                Quality = QualityTypeCode.白色
            };
            // The prop is added through MetaTable.Insert directly, not through PropObject.Insert
            // and its Id check.
            MetaTable<PropObject>.Insert(prop);

            return true;
        }
    }

    /// <summary>
    /// Holds one level-up requirement produced by ParseProps: a quality together with its Min and
    /// Max values.
    /// </summary>
    public class RandomEquipRequirementItem
    {
        public QualityTypeCode Quality;
        public int Min;
        public int Max;
    }

}
