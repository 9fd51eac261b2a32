/*
 * One row of the VIP table: LoadFromReader fills the fields from fixed spreadsheet columns, and
 * Insert puts the row into the shared MetaTable<VIPObject> list, replacing any row with the same
 * Id.
 */
using System;
using System.Collections.Generic;
using ExcelDataReader;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Model;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class VIPObject : IExcelRow
    {
        public byte Id;
        public string Name;
        public string Desc;
        public string 获取条件;
        public int 充值条件;
        public int 捐献条件;
        public int 捐献返还;
        public int 体力上限;
        public int 体力回复;
        public int 每日领取银币;
        public int 每日领取元宝;
        public List<string> FastCopyList=new List<string>();
        public int 长坂坡奖励间隔;
        public float 长坂坡经验百分比;
        public int 长坂坡挂机时长;
        public int 徒弟经验值加成;

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            // Every cell is read through ToString and then Convert, so a null cell value throws on
            // ToString and an empty or non-numeric numeric cell throws FormatException.
            Id = Convert.ToByte(reader.GetValue(0).ToString());
            Name = reader.GetValue(1).ToString();
            Desc = reader.GetValue(2).ToString();
            获取条件 = reader.GetValue(3).ToString();
            充值条件 = Convert.ToInt32(reader.GetValue(4).ToString());
            捐献条件 = Convert.ToInt32(reader.GetValue(5).ToString());
            捐献返还 = Convert.ToInt32(reader.GetValue(6).ToString());
            体力上限 = Convert.ToInt32(reader.GetValue(7).ToString());
            体力回复 = Convert.ToInt32(reader.GetValue(8).ToString());
            每日领取银币 = Convert.ToInt32(reader.GetValue(9).ToString());
            每日领取元宝 = Convert.ToInt32(reader.GetValue(10).ToString());
            // Clearing first keeps a second load into the same object from appending to the old
            // list; column 11 is skipped, and column 12 is split on '|', so "a|b" gives two
            // entries and an empty cell gives one empty string.
            FastCopyList.Clear();
            var a = reader.GetValue(12).ToString();
            var at = a.Split('|');
            foreach (var tAccept in at)
            {
                FastCopyList.Add(tAccept);
            }
            长坂坡奖励间隔 = Convert.ToInt32(reader.GetValue(13).ToString());
            长坂坡经验百分比 = Convert.ToSingle(reader.GetValue(14).ToString());
            长坂坡挂机时长 = Convert.ToInt32(reader.GetValue(15).ToString());
            徒弟经验值加成 = Convert.ToInt32(reader.GetValue(16).ToString());
        }

        public bool Insert()
        {
            // Rows are matched by Id; a match is replaced at its own index so list order is kept,
            // and both branches return true.
            var old = MetaTable<VIPObject>.ItemList.FirstOrDefault(p => p.Id == Id);
            if (old != null)
            {
                var index = MetaTable<VIPObject>.ItemList.IndexOf(old);
                MetaTable<VIPObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<VIPObject>.Insert(this);
                return true;
            }
        }

    }
}
