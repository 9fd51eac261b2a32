/*
 * Network-serialised state of one map tile: its position, master and faction ids and names,
 * resource type, level and battle status.
 */
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace Hope.Common.Model
{
    public class LandInfo
    {
        /// <summary>
        /// Lv is a struct, so reading it yields a copy; to change InUse or Region, assign a whole
        /// new LandVector back.
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public LandVector Lv { get; set; }

        [NetworkDataMember(Code = 2)]
        public ObjectId MasterId { get; set; }

        [NetworkDataMember(Code = 3)]
        public string MasterName { get; set; }

        [NetworkDataMember(Code = 4)]
        public string FactionShortName { get; set; }

        [NetworkDataMember(Code = 5)]
        public SLGResourceType ResourceType { get; set; }

        /// <summary>
        /// BaseSpeed and ExtraSpeed are sent as separate values, as are TotalRemain and
        /// TotalCollected; no combined figure is computed here.
        /// </summary>
        [NetworkDataMember(Code = 6)]
        public int BaseSpeed { get; set; }

        [NetworkDataMember(Code = 7)]
        public int ExtraSpeed { get; set; }

        [NetworkDataMember(Code = 8)]
        public int TotalRemain { get; set; }

        [NetworkDataMember(Code = 9)]
        public int TotalCollected { get; set; }

        [NetworkDataMember(Code = 10)]
        public SLGLandBattleStatus BattleStatus { get; set; }

        [NetworkDataMember(Code = 11)]
        public ObjectId FactionId { get; set; }

        [NetworkDataMember(Code = 12)]
        public byte Level { get; set; }
    }
}
