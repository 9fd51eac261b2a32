/*
 * Defines two events that broadcast themselves through Doozy's Message.Send when invoked. One
 * holds a list of action bytes from field 1; the other holds a code byte and a nested parameter
 * dictionary.
 */
using System.Collections.Generic;
using Doozy.Engine;
using Hope.Common.Protocol;

namespace Components.Events
{
    public class ShowPropActionListEvent : EventComponent
    {
        public override void Invoke()
        {
            global::Doozy.Engine.Message.Send<ShowPropActionListEvent>(this);
        }

        [NetworkDataMemberAttribute(Code = 1)]
        public List<byte> ActionList { get; set; } = new List<byte>();
    }

    public class MmoItemEvent : EventComponent
    {
        [NetworkDataMemberAttribute(Code = 1)] public byte Code { get; set; }

        [NetworkDataMemberAttribute(Code = 2)] public Dictionary<byte, object> EventData { get; set; }

        public override void Invoke()
        {
            // The unqualified Send resolves to the static Message.Send inherited from the Doozy
            // base class.
            Send<MmoItemEvent>(this);
        }
    }
}
