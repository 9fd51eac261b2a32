/*
 * Routes table operations to in-memory tables and announces the results as events. The static
 * constructor registers the four tables under their TableTypeCode values and points Player at the
 * character table's single entity. TableOperation looks up the table, runs List, Add, Delete or
 * Update on it, and triggers the matching DB event. Unregistered table types are silently ignored.
 */
using System.Collections.Generic;
using Hope.Common.Code;
using Hope.Common.Model;


public static class DBManager
{


    /// <summary>
    /// DBManager raises add and update events only for non-null returns, and it ignores the result
    /// of Delete.
    /// </summary>
    public interface ITable
    {
        System.Collections.IList List(object userData);
        object Add(object userData);
        bool Delete(object Id);
        object Update(object userData);
    }


    public static CharacterSingleTable _CharacterTable = new CharacterSingleTable();
    public static PropTable _PropTable = new PropTable();
    public static AnimalTable _AnimalTable = new AnimalTable();
    public static ActivityTable _ActivityTable = new ActivityTable();

    public static PlayerEntity Player;
    /// <summary>
    /// Static field initializers run before this body, so tableDic already exists here even though
    /// it is declared below.
    /// </summary>
    static DBManager()
    {
        tableDic.Add(TableTypeCode.Character, _CharacterTable);
        tableDic.Add(TableTypeCode.Prop, _PropTable);
        tableDic.Add(TableTypeCode.Animal, _AnimalTable);
        tableDic.Add(TableTypeCode.Activity, _ActivityTable);
        // Player is the very object that CharacterSingleTable.Update fills in place, so it always
        // shows the latest update.
        Player = _CharacterTable.Item;
    }
    private static readonly Dictionary<TableTypeCode, ITable> tableDic = new Dictionary<TableTypeCode, ITable>();
    public static void TableOperation(TableTypeCode entityType, TableOperationCode actionType, object userData)
    {
        if (!tableDic.TryGetValue(entityType, out var t)) return;

        switch (actionType)
        {
            case TableOperationCode.List:
                {
                    // The list event fires even when List returns null, as the character table
                    // does.
                    DBListEvent.Trigger(entityType, t.List(userData));
                }
                break;
            case TableOperationCode.Add:
                {
                    var o = t.Add(userData);
                    if (o != null)
                    {
                        DBAddEvent.Trigger(entityType, o);
                    }
                }
                break;
            case TableOperationCode.Delete:
                {


                    // The delete event is raised whether or not the entity existed, with the raw
                    // userData as its payload.
                    t.Delete(userData);
                    DBDeleteEvent.Trigger(entityType, userData);
                }
                break;
            case TableOperationCode.Update:
                // An update failure is logged with each key, value and value type, then rethrown
                // with throw; so the original stack trace is kept.
                try
                {
                    var o = t.Update(userData);
                    if (o != null)
                    {
                        DBUpdateEvent.Trigger(entityType, o);
                    }
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogErrorFormat("TableOperationCode.Update 出错,准备打印userData " + e.Message);
                    foreach (var kv in (Dictionary<byte,object>)userData)
                    {
                        UnityEngine.Debug.LogErrorFormat("key={0},v={1},t={2}",kv.Key,kv.Value,kv.Value.GetType());
                    }
                    throw;
                }
               

                break;
            default:
                break;
        }
    }


}
