/*
 * Describes a display model read from a spreadsheet row: an id, a name, prefab and sprite names, a
 * rotation adjustment and a gender. Gender text is mapped to GenderTypeCode, and anything not
 * recognised falls back to 中性. Insert upserts the model by Id, while NpcObject looks models up by
 * Name.
 */
using ExcelDataReader;
using Hope.Common.Meta;
using Hope.Common.Code;
using System;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class ModelObject : IExcelRow
    {
        /// <summary>
        /// ID
        /// </summary>
        public short Id;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name;

        /// <summary>
        /// 模型Prefab
        /// </summary>
        public string ModelPrefab;

        /// <summary>
        /// 头像Prefab
        /// </summary>
        public string IconPrefab;

        /// <summary>
        /// 动态精灵
        /// </summary>
        public string BodySprite;

        /// <summary>
        /// 旋转调整
        /// </summary>
        public int RotationFix;

        public GenderTypeCode Gender;

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            // Columns 0 to 6 are read by position: id, name, model prefab, icon prefab, body
            // sprite, rotation fix and gender.
            Id = MetaFactory.ReadStreamShort(reader, 0);
            Name = reader.GetString(1);
            ModelPrefab = reader.GetString(2);
            IconPrefab = reader.GetString(3);
            BodySprite = reader.GetString(4);
            RotationFix = MetaFactory.ReadStreamInt(reader, 5);
            // Only the exact texts 男 and 女 map to those codes. An empty cell or any other text,
            // such as 男 followed by a space, gives 中性.
            if (reader.GetValue(6) != null)
            {
                var gender = reader.GetValue(6).ToString();
                if (gender == "男")
                {
                    Gender = GenderTypeCode.男;
                }
                else if (gender == "女")
                {
                    Gender = GenderTypeCode.女;
                }
                else
                {
                    Gender = GenderTypeCode.中性;
                }
            }
            else
            {
                Gender = GenderTypeCode.中性;
            }
        }

        /// <summary>
        /// Upsert: an existing entry with this Id is overwritten in place, otherwise the model is
        /// appended. Always returns true.
        /// </summary>
        public bool Insert()
        {
            var ex = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (ex != null)
            {
                var index = MetaTable<ModelObject>.ItemList.IndexOf(ex);
                MetaTable<ModelObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<ModelObject>.Insert(this);
                return true;
            }
        }
    }
}
