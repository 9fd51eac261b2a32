/*
 * Stored formation log entry; GetInfo() builds the network-side SLGFormationLogInfo from it.
 */
using Hope.Common.Code;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using Hope.Common.Header;

namespace Hope.Common.Model
{
    public class SLGFormationLogEntity : EntityBase
    {
        public ObjectId OwnerId { get; set; }

        public ObjectId BattleLogId { get; set; }

        public FormationAction FormationAction { get; set; }

        public bool Win { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public LandVectorClass LandVector { get; set; }

        /// <summary>
        /// MongoDB converts this value to local time when it reads it back.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// OwnerId and BattleLogId are not copied; LandVector must be non-null, and its conversion
        /// recomputes Region.
        /// </summary>
        public SLGFormationLogInfo GetInfo()
        {
            var info = new SLGFormationLogInfo
            {
                Title = this.Title,
                Id = this.Id,
                Win = this.Win,
                CreatedAt = this.CreatedAt,
                FormationAction = this.FormationAction,
                LandVector = LandVector.LandVector(),
                Content = this.Content,
            };
            return info;
        }
    }
}
