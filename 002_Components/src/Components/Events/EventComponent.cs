/*
 * Base for server events: EventFactory fills EventCode and Parameters, and each subclass
 * implements Invoke to act on them.
 */
using System.Collections.Generic;
using Hope.Common.Code;
using Hope.Common.Protocol;

namespace Components.Events {
    public abstract class EventComponent:Doozy.Engine.Message {
        protected EventCode EventCode;

        public Dictionary<byte, object> Parameters;
        public abstract void Invoke();
    }
}
