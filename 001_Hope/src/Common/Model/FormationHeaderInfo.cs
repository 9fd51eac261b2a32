/*
 * Network-serialised summary of one formation: its ObjectId, action, status, target map position
 * and resource type, plus two second counts, TotalSecond and PastSecond, sent side by side.
 */
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Hope.Common.Model
{
    public class FormationHeaderInfo
    {
        [NetworkDataMember(Code = 1)]
        public ObjectId FormationId { get; set; }

        [NetworkDataMember(Code = 2)]
        public FormationAction FormationAction { get; set; }

        [NetworkDataMember(Code = 3)]
        public FormationStatus FormationStatus { get; set; }

        [NetworkDataMember(Code = 4)]
        public int TotalSecond { get; set; }

        [NetworkDataMember(Code = 5)]
        public int PastSecond { get; set; }

        [NetworkDataMember(Code = 6)]
        public LandVector TargetVector { get; set; }

        [NetworkDataMember(Code = 7)]
        public SLGResourceType ResourceType { get; set; }
    }
}
