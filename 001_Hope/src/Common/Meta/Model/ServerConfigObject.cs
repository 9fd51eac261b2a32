/*
 * Holds a server setting as an Id, Key, untyped Value and a Type string, stored in
 * MetaTable<ServerConfigObject>. Insert replaces the entry with the same Id, or appends one.
 * LoadFromReader reads nothing, so these objects must be filled some other way before Insert.
 */
using System;
using System.Linq;
using MongoDB.Bson;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class ServerConfigObject : IExcelRow
    {
        public short Id;
        public string Key;
        public object Value;
        public string Type;

        /// <summary>
        /// Empty body: an object filled only through this call keeps Id 0, so each such object
        /// would replace the same Id-0 entry when inserted.
        /// </summary>
        public void LoadFromReader(ExcelDataReader.IExcelDataReader reader, Action<string> log)
        {
        }

        public bool Insert()
        {
            var exist = MetaTable<ServerConfigObject>.ItemList.FirstOrDefault(p => p.Id == this.Id);
            if (exist != null)
            {
                var index = MetaTable<ServerConfigObject>.ItemList.IndexOf(exist);
                MetaTable<ServerConfigObject>.ItemList[index] = this;
                return true;
            }
            else
            {
                MetaTable<ServerConfigObject>.Insert(this);
                return true;
            }
        }
    }
}
