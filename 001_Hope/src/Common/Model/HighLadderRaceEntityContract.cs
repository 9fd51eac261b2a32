/*
 * Contract for one high ladder ranking row, whose lower-case property names match its
 * HighLadderRaceEntityCode members.
 */
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;

namespace Hope.Common.Model
{
    public class HighLadderRaceEntityContract
    {
        [NetworkDataMember(Code = (byte)HighLadderRaceEntityCode.rank)]
        public int rank { get; set; }

        [NetworkDataMember(Code = (byte)HighLadderRaceEntityCode.actorName)]
        public string actorName { get; set; }

        /// <summary>
        /// sectionId is a byte here, whereas HighLadderBattleLogContract carries the section as a
        /// SectionEnum.
        /// </summary>
        [NetworkDataMember(Code = (byte)HighLadderRaceEntityCode.sectionId)]
        public byte sectionId { get; set; }

        [NetworkDataMember(Code = (byte)HighLadderRaceEntityCode.serverName)]
        public string serverName { get; set; }

        [NetworkDataMember(Code = (byte)HighLadderRaceEntityCode.score)]
        public int score { get; set; }
    }
}
