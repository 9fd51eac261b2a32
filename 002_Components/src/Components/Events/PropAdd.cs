/*
 * Holds an ObjectId read from parameter field 0; invoking it has no effect.
 */
using MongoDB.Bson;
using Hope.Common.Protocol;

namespace Components.Events
{
    public class PropAdd:EventComponent    
    {
        [NetworkDataMemberAttribute(Code = 0)]
        public ObjectId Id { get; set; }
        public override void Invoke()
        {
            
        }
    }
}
