/*
 * Stored entity that adds only its creator's ObjectId to EntityBase.
 */
using Hope.Common.Header;
using MongoDB.Bson;

namespace Hope.Common.Model
{
    public class RobotEntity : EntityBase
    {
        public ObjectId CreatorId { get; set; }
    }
}
