/*
 * Maps a spreadsheet row to a quiz question with four choice texts and an answer, then stores it
 * in MetaTable<QuestionObject>. An entry with the same Id is replaced in place; otherwise the
 * question is appended. Every cell is read through GetValue(...).ToString(), so an empty (null)
 * cell throws NullReferenceException rather than giving empty text.
 */
using System;
using System.Linq;
using Hope.Common.Code;
using MongoDB.Bson;
using ExcelDataReader;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class QuestionObject : IExcelRow
    {
        public int Id;
        public string Question;
        public string Category;
        public string A;
        public string B;
        public string C;
        public string D;
        public QuestionFlag Answer;

        public void LoadFromReader(IExcelDataReader reader, Action<string> log)
        {
            Id = Convert.ToInt32(reader.GetValue(0).ToString());
            Question = reader.GetValue(1).ToString();
            Category = reader.GetValue(2).ToString();
            A = reader.GetValue(3).ToString();
            B = reader.GetValue(4).ToString();
            C = reader.GetValue(5).ToString();
            D = reader.GetValue(6).ToString();

            var ans = reader.GetValue(7).ToString();
            // The TryParse result is ignored. If column 7 holds neither a QuestionFlag name nor a
            // number, ansEnum is default(QuestionFlag), the member with value 0, and no error is
            // logged.
            Enum.TryParse<QuestionFlag>(ans, out var ansEnum);
            Answer = ansEnum;
        }

        public bool Insert()
        {
            var exist = MetaTable<QuestionObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (exist != null)
            {
                var index = MetaTable<QuestionObject>.ItemList.IndexOf(exist);
                MetaTable<QuestionObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<QuestionObject>.Insert(this);
                return true;
            }
        }
    }
}
