/*
 * When invoked, broadcasts itself through Doozy's Message.Send, carrying a raw parameter
 * dictionary from field 1 and a compare flag from field 2.
 */
using Hope.Common.Protocol;
using System.Collections.Generic;
using Doozy.Engine;

namespace Components.Events {
    public class ShowSingleEquipmentEvent : EventComponent{

        [NetworkDataMemberAttribute(Code = 1)]
        public Dictionary<byte, object> Data { get; set; }

        [NetworkDataMemberAttribute(Code = 2)]
        public bool Compared { get; set; }


        public override void Invoke() {
            global::Doozy.Engine.Message.Send<ShowSingleEquipmentEvent>(this);
        }
    }
}
