/*
 * Network form of a formation log entry, built by SLGFormationLogEntity.GetInfo(); Id holds the
 * entity's id and LandVector is the struct form of its position.
 */
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Hope.Common.Model
{
    public class SLGFormationLogInfo
    {
        [NetworkDataMember(Code = 1)]
        public ObjectId Id { get; set; }

        [NetworkDataMember(Code = 2)]
        public FormationAction FormationAction { get; set; }

        [NetworkDataMember(Code = 3)]
        public bool Win { get; set; }

        [NetworkDataMember(Code = 4)]
        public string Title { get; set; }

        [NetworkDataMember(Code = 5)]
        public string Content { get; set; }

        [NetworkDataMember(Code = 6)]
        public LandVector LandVector { get; set; }

        /// <summary>
        /// The BSON date option matches the one on SLGFormationLogEntity.CreatedAt.
        /// </summary>
        [NetworkDataMember(Code = 7)]
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedAt { get; set; }
    }
}
