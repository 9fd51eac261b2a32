/*
 * Mirrors animal records as a list of AnimalEntity, filled from byte-keyed dictionaries through
 * the ITable operations that DBManager dispatches. List clears the list and re-adds every record,
 * Add ignores an id it already holds, and Update copies fields onto the held entity in place.
 */
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;
using System.Collections.Generic;


public class AnimalTable : DBManager.ITable
{
 

    public List<AnimalEntity> ItemList = new List<AnimalEntity>();
    public object Add(object userData)
    {
        var data = (Dictionary<byte, object>)userData;
        var Id = (ObjectId)data[(byte)NetworkDataCode.EntityId];
        var existed = ItemList.FirstOrDefault(p => p.Id == Id);
        // A repeated id returns null and keeps the first entity untouched, so no add event is
        // raised for it.
        if (existed != null) return null;
        var item = new AnimalEntity();
        NetworkDataContract<AnimalEntity>.Deserialize(data, item);
        this.ItemList.Add(item);
        return item;
    }
    public bool Delete(object Id)
    {
        var item = ItemList.FirstOrDefault(p => p.Id == (ObjectId)Id);
        if (item == null) return false;
        this.ItemList.Remove(item);
        return true;
    }

    public System.Collections.IList List(object userData)
    {
        ItemList.Clear();
        foreach (Dictionary<byte, object> i in (System.Collections.IList)userData)
        {
            Add(i);
        }
        return this.ItemList;
    }
	
    /// <summary>
    /// Update reads the id under ValueCode.Id while Add reads it under NetworkDataCode.EntityId;
    /// returns null for an id not held.
    /// </summary>
    public object Update(object userData)
    {
        var data = (Dictionary<byte, object>)userData;
        var id = (ObjectId)data[(byte)ValueCode.Id];
        var item = this.ItemList.FirstOrDefault(p => p.Id == id);
        if (item == null)
        {
            return null;
        }
        NetworkDataContract<AnimalEntity>.Deserialize(data, item);
        return item;
    }
}
