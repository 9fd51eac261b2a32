/*
 * Holds an ObjectId read from parameter field 1; invoking it has no effect.
 */
using MongoDB.Bson;
using Hope.Common.Protocol;

namespace Components.Events
{
    public class PropDeleted:EventComponent
    {
        [NetworkDataMemberAttribute(Code = 1)]
        public ObjectId Id { get; set; }
        public override void Invoke()
        {
           
        }
    }
}
