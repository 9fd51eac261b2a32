using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using Hope.Common.Services.HighLadders;

namespace Hope.Common.Model
{
    /// <summary>
    /// Ladder leaderboard row; lower-case member names match the enum members that give their wire
    /// codes.
    /// </summary>
    public class HighLadderRaceEntityContract
    {
        [NetworkDataMember(Code = (byte)HighLadderEntitySegment.rank)]
        public int rank { get; set; }

        [NetworkDataMember(Code = (byte)HighLadderEntitySegment.actorName)]
        public string actorName { get; set; }

        [NetworkDataMember(Code = (byte)HighLadderEntitySegment.sectionId)]
        public byte sectionId { get; set; }

        [NetworkDataMember(Code = (byte)HighLadderEntitySegment.serverName)]
        public string serverName { get; set; }

        [NetworkDataMember(Code = (byte)HighLadderEntitySegment.score)]
        public int score { get; set; }
    }
}
