/*
 * Loads mirror entries from a 19-column spreadsheet row. Each entry pairs base stats and gains
 * with an animal reference, plus that animal's star and stat bonuses. The animal is matched by
 * AnimalName in the AnimalObject table, which must be loaded first. Insert then upserts the entry
 * by Id.
 */
using ExcelDataReader;
using Hope.Common.Meta;
using Hope.Common.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class MirrorObject: IExcelRow
    {
        public int Id;
        public byte Level;
        //武将属性
        public int Ap;
        public int Hp;
        public int Mp;
        public int Sp;
        public int Df;
        public int Mf;

        //掉落
        public List<IntItem> MirrorGains; 
        //镜子名字
        public string MirrorName;


        public AnimalObject Animal;
        /// <summary>
        /// 星级
        /// </summary>
        public byte AnimalStar;

        //属性加成
        public int AnimalAp;
        public int AnimalHp;
        public int AnimalMp;
        public int AnimalSp;

        public int AnimalDf;
        public int AnimalMf;
        public List<IntItem> AnimalGains;

        /// <summary>
        /// Columns are read strictly by position, 0 to 18. Every numeric cell goes through Convert,
        /// so empty or non-numeric text throws FormatException, and a Level or AnimalStar above 255
        /// throws OverflowException.
        /// </summary>
        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = Convert.ToInt32(reader.GetValue(0).ToString());
            Level = Convert.ToByte(reader.GetValue(1).ToString());

            Ap = Convert.ToInt32(reader.GetValue(2).ToString());
            Hp = Convert.ToInt32(reader.GetValue(3).ToString());

            Mp = Convert.ToInt32(reader.GetValue(4).ToString());
            Sp = Convert.ToInt32(reader.GetValue(5).ToString());

            Df = Convert.ToInt32(reader.GetValue(6).ToString());
            Mf = Convert.ToInt32(reader.GetValue(7).ToString());

            // Column 8 holds the mirror's own gains and column 18 the animal's. Both strings go to
            // MetaFactory.ParseGain with the same log callback.
            MirrorGains = MetaFactory.ParseGain(reader.GetValue(8).ToString(), log);

            MirrorName = reader.GetValue(9).ToString();

            // The animal name is kept as text until all columns are read; the lookup happens at
            // the end of the method.
            var animalName = reader.GetValue(10).ToString();
            AnimalStar = Convert.ToByte(reader.GetValue(11).ToString());

            AnimalAp = Convert.ToInt32(reader.GetValue(12).ToString());
            AnimalHp = Convert.ToInt32(reader.GetValue(13).ToString());

            AnimalMp = Convert.ToInt32(reader.GetValue(14).ToString());
            AnimalSp = Convert.ToInt32(reader.GetValue(15).ToString());
           
            AnimalDf = Convert.ToInt32(reader.GetValue(16).ToString());
            AnimalMf = Convert.ToInt32(reader.GetValue(17).ToString());

            AnimalGains = MetaFactory.ParseGain(reader.GetValue(18).ToString(), log);

            // The first exact AnimalName match wins. With no match, Animal is null and the name is
            // logged, while the rest of the row is still kept.
            Animal = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p=>p.AnimalName==animalName);
            if (Animal == null)
            {
                log("镜像 武将不存在 "+animalName);
            }

        }

        /// <summary>
        /// A repeated Id replaces the earlier entry at the same index; otherwise the entry is
        /// appended. Returns true in both cases.
        /// </summary>
        public bool Insert()
        {
            var ex = MetaTable<MirrorObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (ex != null)
            {
                var index = MetaTable<MirrorObject>.ItemList.IndexOf(ex);
                MetaTable<MirrorObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<MirrorObject>.Insert(this);
                return true;
            }
        }
    }
}
