/*
 * Turns server payloads keyed by byte codes into Doozy messages for battle round stages, input
 * stages and battle videos. Each Trigger reads fixed keys from the dictionary, unboxes them to the
 * field types and sends the message.
 */
using System.Collections.Generic;
using System.Linq;

using Hope.Common.Code;
using Hope.Common.Model;

public class BattleRoundStageEvent : Doozy.Engine.Message
{
    public short Round;
    public RoundStageTypeCode Stage;
    public byte Timer;

    private static BattleRoundStageEvent e;

    public static void Trigger(Dictionary<byte, object> dic)
    {
        e = new BattleRoundStageEvent();
        // Unboxing needs exact types: key 1 a boxed short, key 2 the stage enum's value and key 3
        // a byte. A boxed int at key 1 throws InvalidCastException, and a missing key throws
        // KeyNotFoundException.
        e.Round = (short)dic[(byte)1];
        e.Stage = (RoundStageTypeCode)dic[(byte)2];
        e.Timer = (byte)dic[(byte)3];
        Doozy.Engine.Message.Send(e);
    }
}

public class BattleInputStageEvent : Doozy.Engine.Message
{
    public InputStageTypeCode Stage;

    private static BattleInputStageEvent e;

    public static void Trigger(Dictionary<byte, object> dic)
    {
        e = new BattleInputStageEvent();
        // Key 1 is required here and must unbox to the input stage enum.
        e.Stage = (InputStageTypeCode)dic[(byte)1];
        Doozy.Engine.Message.Send(e);
    }
}

public class BattleVideoEvent : Doozy.Engine.Message
{
    public List<Dictionary<byte, object>> Video;
    public bool ReadOnlyVideo;

    private static BattleVideoEvent e;

    public static void Trigger(Dictionary<byte, object> dic)
    {
        e = new BattleVideoEvent();
        // Key 1 must be an IList whose every element is a Dictionary<byte, object>. Cast throws
        // InvalidCastException during ToList at the first element that is not.
        e.Video = ((System.Collections.IList)dic[(byte)1]).Cast<Dictionary<byte, object>>().ToList();
        // Key 2 is optional. Without it, ReadOnlyVideo stays false.
        if (dic.ContainsKey((byte)2))
        {
            e.ReadOnlyVideo = (bool)dic[(byte)2];
        }

        Doozy.Engine.Message.Send(e);
    }
}
