/*
 * Keeps the player's items as a list of PropEntity, synced from byte-keyed dictionaries through
 * DBManager. Add refuses ids already held and item types missing from the MetaTable<PropObject>
 * config, showing a bubble message for the latter. List rebuilds the list by clearing it and
 * re-adding every row. Update patches a held entity in place and logs an error for an unknown id.
 */
using MongoDB.Bson;
using Peppermint.DataBinding;
using System;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using System.Collections.Generic;



public class PropTable : DBManager.ITable
{
    public List<PropEntity> ItemList = new List<PropEntity>();
    public object Add(object userData)
    {
        var data = (Dictionary<byte, object>)userData;
        var Id = (ObjectId)data[(byte)NetworkDataCode.EntityId];
        var existed = ItemList.FirstOrDefault(p => p.Id == Id);
        if (existed != null) return null;

        // Unboxed as Int32, so the row must store an int under PropCode.PropTypeId or the cast
        // throws.
        var propTypeId = (Int32)data[(byte)PropCode.PropTypeId];

        //判断配置是否存在
        if (MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == propTypeId) == null)
        {
            视图_冒泡消息.ShowMessage("错误的道具类型{0}", propTypeId);
            return null;
        }

        var item = new PropEntity();
        NetworkDataContract<PropEntity>.Deserialize(data, item);
        ItemList.Add(item);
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
        foreach (Dictionary<byte, object> o in (System.Collections.IList)userData)
        {
            Add(o);
        }
        // Rows rejected by Add are skipped, so the returned list holds only accepted items.
        return ItemList;
    }

    public object Update(object userData)
    {
        var data = (Dictionary<byte, object>)userData;
        var id = (ObjectId)data[(byte)ValueCode.Id];
        var item = ItemList.FirstOrDefault(p => p.Id == id);
        if (item == null)
        {
            UnityEngine.Debug.LogErrorFormat("not found prop {0}", id);
            return null;
        }
        NetworkDataContract<PropEntity>.Deserialize(data, item);
        return item;
    }
}
