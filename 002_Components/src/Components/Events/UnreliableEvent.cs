/*
 * Has no data fields; each invoke increments NetworkFactory.Instance.UnreliableEvent by one.
 */
using Hope.Common.Protocol;

namespace Components.Events
{
    public class UnreliableEvent : EventComponent
    {
        public override void Invoke()
        {
            NetworkFactory.Instance.UnreliableEvent++;
        }
    }
}
