/*
 * Holds a target position Vector from field 1; its Invoke has no effect.
 */
using Hope.Common.Model;
using Hope.Common.Protocol;

namespace Components.Events
{
    public class TeleportToTargetPosition:EventComponent
    {
        [NetworkDataMemberAttribute(Code = 1)]
        public Vector Position { get; set; }
        public override void Invoke()
        {
           
        }
    }
}
