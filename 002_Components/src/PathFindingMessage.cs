/*
 * Defines battle-start and battle-end Doozy messages. Each static Trigger creates a new instance,
 * keeps it in a private static field and sends it to the registered listeners.
 */
using Doozy.Engine.UI;

using Hope.Common.Code;

using Peppermint.DataBinding;

using UnityEngine;


/// <summary>
/// 战斗开始
/// </summary>
public class BattleStartMessage : Doozy.Engine.Message
{
    private static BattleStartMessage e;

    public static void Trigger()
    {
        e = new BattleStartMessage();
        Doozy.Engine.Message.Send<BattleStartMessage>(e);
    }
}

/// <summary>
/// 战斗结束
/// </summary>
public class BattleEndMessage : Doozy.Engine.Message
{
    private static BattleEndMessage e;

    public static void Trigger()
    {
        e = new BattleEndMessage();
        Doozy.Engine.Message.Send<BattleEndMessage>(e);
    }
}
