/*
 * Four Doozy messages that announce changes to a data table identified by TableTypeCode: a full
 * list, an added item, a deleted id and an updated item. Each Trigger wraps its arguments in a new
 * instance, keeps it in a private static field and sends it. Listeners filter on EntityType and
 * cast the untyped payload themselves.
 */
using System.Collections;
using System.Collections.Generic;

using Doozy.Engine.UI;

using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Model;

using Peppermint.DataBinding;

public class DBListEvent : Doozy.Engine.Message
{
    public TableTypeCode EntityType;
    /// <summary>
    /// This is an untyped list, so its element type follows EntityType.
    /// </summary>
    public IList ItemList;

    private static DBListEvent e;

    public static void Trigger(TableTypeCode entityTypeCode, IList itemlist)
    {
        e = new DBListEvent()
        {
            EntityType = entityTypeCode,
            ItemList = itemlist
        };
        Doozy.Engine.Message.Send(e);
    }
}

public class DBAddEvent : Doozy.Engine.Message
{
    public TableTypeCode EntityType;
    public object Item;

    private static DBAddEvent e;

    public static void Trigger(TableTypeCode entityTypeCode, object item)
    {
        e = new DBAddEvent()
        {
            EntityType = entityTypeCode,
            Item = item
        };
        Doozy.Engine.Message.Send(e);
    }
}

public class DBDeleteEvent : Doozy.Engine.Message
{
    public TableTypeCode EntityType;
    /// <summary>
    /// The id is boxed as object, so its runtime type depends on the table.
    /// </summary>
    public object Id;

    private static DBDeleteEvent e;

    public static void Trigger(TableTypeCode entityTypeCode, object id)
    {
        e = new DBDeleteEvent()
        {
            EntityType = entityTypeCode,
            Id = id
        };
        Doozy.Engine.Message.Send(e);
    }
}

public class DBUpdateEvent : Doozy.Engine.Message
{
    public TableTypeCode EntityType;
    /// <summary>
    /// The runtime type follows EntityType. For example, PlayerHudViewModel casts it to
    /// PlayerEntity when EntityType is Player.
    /// </summary>
    public object Item;

    private static DBUpdateEvent e;

    public static void Trigger(TableTypeCode entityTypeCode, object item)
    {
        e = new DBUpdateEvent()
        {
            EntityType = entityTypeCode,
            Item = item
        };
        Doozy.Engine.Message.Send(e);
    }
}
