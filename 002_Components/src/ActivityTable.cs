/*
 * Keeps a client-side list of ActivityEntity objects in step with byte-keyed dictionaries, driven
 * through DBManager's table dispatch. List rebuilds the whole list by clearing it and passing each
 * dictionary to Add. Add replaces any entry with the same id. Update copies fields onto an entry
 * already held, matched by its ObjectId Id.
 */
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;
using System.Collections.Generic;

/// <summary>
/// 活动
/// </summary>
public class ActivityTable : DBManager.ITable
{
 

    public List<ActivityEntity> ItemList = new List<ActivityEntity>();
    /// <summary>
    /// Creates the entity through TypeCreatorExpressionTree, fills it from the dictionary, removes
    /// any entry with the same id, then appends it; returns null when creation fails, and DBManager
    /// then raises no add event.
    /// </summary>
    public object Add(object userData)
    {
        var data = (Dictionary<byte, object>)userData;
        var entityId = (ObjectId)data[(byte)NetworkDataCode.EntityId];
        GameLog.Info("try to add ID= "+ entityId.ToString());
        if (TypeCreatorExpressionTree<ActivityEntity>.TryCreate(out var item))
        {
            NetworkDataContract<ActivityEntity>.Deserialize(data, item);
            // Removing first means a second Add for the same id replaces the old object, so the
            // list holds one entry per id.
            Delete(entityId);
            this.ItemList.Add(item);
            return item;
        }
        else
        {
            GameLog.Info("not found task bar ID {0}", entityId);

        }
        return null;
    }
    /// <summary>
    /// Id must be a boxed ObjectId or the cast throws; only the first match is removed, and false
    /// means nothing was held.
    /// </summary>
    public bool Delete(object Id)
    {
        var item = ItemList.FirstOrDefault(p => p.Id == (ObjectId)Id);
        if (item == null) return false;
        this.ItemList.Remove(item);
        return true;
    }

    /// <summary>
    /// Each element of userData is cast to Dictionary&lt;byte, object&gt;; the same ItemList
    /// instance is returned, so holders of it see later changes.
    /// </summary>
    public System.Collections.IList List(object userData)
    {
        ItemList.Clear();
        foreach (Dictionary<byte, object> i in (System.Collections.IList)userData)
        {
            Add(i);
        }
        return this.ItemList;
    }   

    public object Update(object userData)
    {
        var data = (Dictionary<byte, object>)userData;
        var id = (ObjectId)data[(byte)1];
        var item = this.ItemList.FirstOrDefault(p => p.Id == id);
        if (item == null)
        {
            return null;
        }
        Hope.Common.Protocol.NetworkDataContract<ActivityEntity>.Deserialize(data, item);
        return item;
    }
}
